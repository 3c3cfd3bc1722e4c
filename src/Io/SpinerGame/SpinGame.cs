/*
 * Drives a character wheel. A spin starts at a random speed that falls linearly to zero over a
 * random time. The wheel then eases onto the centre of the sector under the pointer, reports that
 * cell's id through OnCompleate and enlarges the cell. Update runs both phases, with isSpinning
 * and isStablize as the state; StartStabilize works out the snap offset and StopSpin reads the
 * final sector. A spin request is ignored while either phase or a cell's scale animation is
 * active, and an enlarged cell is shrunk back before the next spin begins.
 */
using System;
using System.Collections;
using Io.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Io.SpinerGame
{
    public class SpinGame : MonoBehaviour
    {
        public event Action<String> OnCompleate = (a) =>
        {
        };

        public Transform circleTransform;
        public Transform arrowTransform;

        public float rotationMaxSpeed = 900;
        public float rotationMinSpeed = 600;

        public float rotationMaxTime = 6;
        public float rotationMinTime = 12;

        public float stabalizeTime = 1;
        public float scaleTime = 0.5f;

        public float scaleSize = 1.2f;
        public float deltaSelect;

        
        public RealCharacterCell[] cells;
        private float sectorDegree;
        private float rotationSpeed;
        private float speedToReduce;
        private bool isSpinning;
        private bool isStablize;
        private bool isScaling;
        private bool allowArrowRotation;
        private float starStabilize;
        private float initialAngle;

        public bool IsFree => !isStablize && !isSpinning && !isScaling;

        private RealCharacterCell scaledCell;

        private void Start()
        {
            // Width of one sector in degrees; with 8 cells each sector covers 45.
            sectorDegree = 360f/cells.Length;
        }

        public void Init(string[] ids)
        {
            // Cells past the end of ids repeat its last entry, so 3 ids on 8 cells fill cells 3 to
            // 7 with ids[2]; ids must hold at least one entry.
            for (int i = 0; i < cells.Length; i++)
            {
                if (ids.Length > i)
                {
                    cells[i].id = ids[i];
                }
                else
                {
                    cells[i].id = ids[ids.Length - 1];
                }

                cells[i].gameObject.SetActive(true);
                cells[i].InitializeCharacter();
            }
        }

        private float prevoiusArrowRotation = 180;
        
        [ContextMenu("Spin")]
        public void StartSpin()
        {
            if(isSpinning || isStablize || isScaling) return;
            prevoiusArrowRotation = 180;
            // The cell enlarged by the last result is scaled by 1/scaleSize back to its size, and
            // the rotation starts only when that animation ends.
            if (scaledCell != null)
            {
                StartCoroutine(DoCellAnim(scaledCell, 1 / scaleSize, DoRotate));
            }
            else
            {
                DoRotate();
            }
        }

        public void StartSpinOnDrag(PointerEventData eventData)
        {
            if(isSpinning || isStablize || isScaling) return;
            if (scaledCell != null)
            {
                StartCoroutine(DoCellAnim(scaledCell, 1 / scaleSize, DoRotate));
            }
            else
            {
                DoRotate();
            }
        }
        
        private void Update()
        {
            if (isSpinning)
            {
                if (isStablize)
                {
                    // In the snap phase rotationSpeed holds an angle offset, not a speed. The
                    // wheel moves linearly from initialAngle by that offset over stabalizeTime,
                    // then is set exactly to the end angle before StopSpin reads it.
                    circleTransform.eulerAngles = new Vector3(0, 0, 
                        initialAngle + rotationSpeed * (Time.time - starStabilize) / stabalizeTime);
                    if (Time.time - starStabilize > stabalizeTime)
                    {
                        circleTransform.eulerAngles = new Vector3(0, 0, initialAngle + rotationSpeed);
                        isSpinning = false;
                        isStablize = false;
                        StopSpin();
                    }

                    return;
                }

                var angles = rotationSpeed * Time.deltaTime;
                
                circleTransform.Rotate(new Vector3(0, 0, angles));

                // Speed drops by speedToReduce each second, so it reaches zero after the time
                // drawn in DoRotate. The snap phase then begins on the next frame, because
                // isSpinning stays true.
                rotationSpeed -= speedToReduce * Time.deltaTime;
                if (rotationSpeed <= 0)
                {
                    StartStabilize();
                }

                if (allowArrowRotation)
                {
                    // The pointer turns the same way as the wheel at two fifths of its speed. A
                    // jump of more than 90 degrees since the last frame, as when its angle wraps
                    // past 0, kicks it back by 10 to 19 degrees above speed 500, or by 6 to 11
                    // below it.
                    if (rotationSpeed > 100)
                    {
                        angles = -rotationSpeed * 2 / 5 * Time.deltaTime;
                        arrowTransform.Rotate(new Vector3(0, 0, -angles));

                        if (Mathf.Abs(prevoiusArrowRotation - Mathf.Abs(arrowTransform.eulerAngles.z)) > 90)
                        {
                            float anglesSet;
                            if (rotationSpeed > 500)
                            {
                                anglesSet = UnityEngine.Random.Range(10, 20);
                            }
                            else
                            {
                                anglesSet = UnityEngine.Random.Range(6, 12);
                            }
                            arrowTransform.Rotate(new Vector3(0, 0, -anglesSet));
                        }
                    }
                    else if (Mathf.Abs(arrowTransform.eulerAngles.z) < 50)
                    {
                        angles = -rotationSpeed / 2 * Time.deltaTime;
                        arrowTransform.Rotate(new Vector3(0, 0, -angles));
                    }
                    else
                    {
                        arrowTransform.eulerAngles = Vector3.zero;
                        allowArrowRotation = false;
                    }

                    prevoiusArrowRotation = Mathf.Abs(arrowTransform.eulerAngles.z);
                }
            }
        }

        private void StartStabilize()
        {
            isStablize = true;
            // The angle is brought into the range 0 to 360 and the centre of its sector is found;
            // DeltaAngle gives the shortest signed turn to that centre. With 45-degree sectors and
            // an angle of 100, the sector starts at 90, its centre is 112.5 and the offset is
            // +12.5.
            var angle = circleTransform.eulerAngles.z + deltaSelect;
            if (angle <= 0)
            {
                angle = 0 + 360 + angle;
            }

            if (angle >= 360)
            {
                angle %= 360;
            }

            var startAngle = sectorDegree / 2 + sectorDegree * (int)(angle / sectorDegree);
            startAngle = Mathf.DeltaAngle(circleTransform.eulerAngles.z + deltaSelect, startAngle);

            starStabilize = Time.time;
            initialAngle = circleTransform.eulerAngles.z;
            rotationSpeed = startAngle;
        }

        private void DoRotate()
        {
            allowArrowRotation = true;
            rotationSpeed = UnityEngine.Random.Range(rotationMinSpeed, rotationMaxSpeed);
            var time = UnityEngine.Random.Range(rotationMinTime, rotationMaxTime);
            // Spin time is drawn between the two time fields, and dividing by it gives a constant
            // deceleration: 800 over 8 seconds loses 100 degrees per second.
            speedToReduce = rotationSpeed / time;
            isSpinning = true;
        }

        private void StopSpin()
        {
            var angle = circleTransform.eulerAngles.z + deltaSelect;
            if (angle <= 0)
            {
                angle = 0 + 360 + angle;
            }

            if (angle >= 360)
            {
                angle %= 360;
            }

            // After the snap the angle sits at a sector centre, so dividing by sectorDegree and
            // truncating gives that cell's index.
            var selectedCellId = (int) (angle / sectorDegree);

            scaledCell = cells[selectedCellId];

            // Listeners get the id before the cell starts to grow.
            OnCompleate(scaledCell.id);

            StartCoroutine(DoCellAnim(scaledCell, scaleSize));
        }

        private IEnumerator DoCellAnim(RealCharacterCell cell, float to, Action onComleate = null)
        {
            isScaling = true;
            Vector3 initialScale = cell.transform.localScale;

            // The change is worked out from the current scale, so a target of 1.2 grows scale 1 to
            // 1.2, and 1/1.2 then brings it back to 1. The last step sets the exact end scale
            // before the callback runs.
            Vector3 needScaleDelta = initialScale - cell.transform.localScale * to;

            var startTime = Time.time;

            while (Time.time - startTime < scaleTime)
            {
                yield return null;
                cell.transform.localScale = initialScale - needScaleDelta * ((Time.time - startTime) / scaleTime);
            }

            cell.transform.localScale = initialScale - needScaleDelta;
            isScaling = false;
            onComleate?.Invoke();
        }
    }
}
