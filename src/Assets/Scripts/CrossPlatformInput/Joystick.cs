/*
 * Turns pointer presses and drags on a UI stick into values on cross-platform virtual axes. Start
 * sets the screen side, the travel radius and the rest position, then registers one virtual axis
 * per enabled direction. The pointer handlers move the child knob and push its offset from
 * startPos, divided by MovementRange, into those axes. In ghost mode a proxy on a separate plane
 * supplies the input, and the stick stays invisible until pressed and re-centres on each press.
 * OnDestroy removes the axes and unsubscribes from the static event that Start joined.
 */
using Io.Helpers;
using Io.Helpers.SaveSystem;
using Io.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.CrossPlatformInput
{
    // A control stick that the player can pull in any direction
    public class Joystick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
    {
        public enum AxisOption
        {
            // Options for which axes to use
            Both, // Use both
            OnlyHorizontal, // Only horizontal
            OnlyVertical // Only vertical
        }

        [SerializeField] private Image circle;
        [SerializeField] private Image button;
        [SerializeField] private Image plane;

        /// <summary>
        /// When true, Start routes input through a JoystickProxy on plane and hides the stick
        /// images, and each press moves the whole stick to the touch point.
        /// </summary>
        [SerializeField] private bool ghost = false;

        /// <summary>
        /// Serialized default only; Start overwrites it with a radius derived from the stick's
        /// on-screen width.
        /// </summary>
        public int MovementRange = 100;
        public float MovementCoef = 2.3f;
        public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
        public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
        public string verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input

        private Vector3 startPos;
        private bool useX; // Toggle for using the x axis
        private bool useY; // Toggle for using the Y axis
        private CrossPlatformInputManager.VirtualAxis
            horizontalVirtualAxis; // Reference to the joystick in the cross platform input
        private CrossPlatformInputManager.VirtualAxis
            verticalVirtualAxis; // Reference to the joystick in the cross platform input
        private Transform joystickButton;


        private void Start()
        {
            // Unless the saved "normalControll" flag is set, the stick is mirrored: its x offset
            // is negated and both anchors move to the bottom-right corner.
            if (!Saver.GetPrefsBool("normalControll"))
            {
                var temp = GetComponent<RectTransform>();
                temp.anchoredPosition = new Vector2(-temp.anchoredPosition.x, temp.anchoredPosition.y);
                temp.anchorMin = new Vector2(1, 0);
                temp.anchorMax = new Vector2(1, 0);
            }

            if (ghost)
            {
                circle.raycastTarget = false;
                button.raycastTarget = false;
                plane.raycastTarget = true;

                // Only plane receives raycasts now, so the proxy forwards its down, drag and up
                // events to this stick's handlers.
                var proxy = plane.gameObject.AddComponent<JoystickProxy>();

                proxy.OnPointDrag += OnDrag;
                proxy.OnPointDown += OnPointerDown;
                proxy.OnPointUp += OnPointerUp;
                button.color = new Color(1, 1, 1, 0);
                circle.color = new Color(1, 1, 1, 0);
            }

            // Radius is the stick's scale times the scale of the object named "Canvas" times the
            // stick's width, divided by MovementCoef and rounded up; scales of 1, a width of 230
            // and the default 2.3 give 100.
            MovementRange = Mathf.CeilToInt(transform.localScale.x * (GameObject.Find("Canvas").transform.localScale.x * GetComponent<RectTransform>().sizeDelta.x) / MovementCoef);
            joystickButton = transform.GetChild(0);
            // The knob's world position here is the rest point that every offset is measured from;
            // ghost presses replace it.
            startPos = joystickButton.transform.position;
            CreateVirtualAxes();

            // The event is static, so OnDestroy removes this handler again.
            InternetStatusManager.BeforeSpeedUp+=InternetStatusManagerOnBeforeSpeedUp;
        }

        /// <summary>
        /// Zeroes the axes named by the literal strings "Horizontal" and "Vertical", not by the
        /// configurable axis names.
        /// </summary>
        private void InternetStatusManagerOnBeforeSpeedUp(float time)
        {
            CrossPlatformInputManager.SetAxis("Horizontal", 0);
            CrossPlatformInputManager.SetAxis("Vertical", 0);
        }

        private void UpdateVirtualAxes(Vector3 value)
        {
            // Horizontal gets (value.x - startPos.x) / MovementRange and vertical gets (value.y -
            // startPos.y) / MovementRange; with a range of 100, a knob 50 pixels right of and 100
            // below the rest point gives 0.5 and -1.
            var delta = startPos - value;
            delta.y = -delta.y;
            delta /= MovementRange;
            if (useX)
                horizontalVirtualAxis.Update(-delta.x);

            if (useY)
                verticalVirtualAxis.Update(delta.y);
        }


        /// <summary>
        /// Must run before any pointer handler, because UpdateVirtualAxes reads useX, useY and the
        /// axes created here.
        /// </summary>
        private void CreateVirtualAxes()
        {
            // set axes to use
            useX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            useY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

            // create new axes based on axes to use
            if (useX)
                horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
            if (useY)
                verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        }


        public void OnDrag(PointerEventData eventData)
        {
            Vector3 newPos = Vector3.zero;

            if (useX)
            {
                // Offsets are truncated to whole pixels; a disabled axis keeps 0, so the knob
                // moves only along enabled directions.
                int delta = (int) (eventData.position.x - startPos.x);
                newPos.x = delta;
            }


            if (useY)
            {
                int delta = (int) (eventData.position.y - startPos.y);
                newPos.y = delta;
            }

            // ClampMagnitude keeps the knob within a circle of radius MovementRange around
            // startPos, so drag values stay between -1 and 1.
            joystickButton.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + startPos;
            UpdateVirtualAxes(joystickButton.position);
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            if (ghost)
            {
                button.color = new Color(1, 1, 1, 1);
                circle.color = new Color(1, 1, 1, 1);
                // The press point becomes the new rest point and both the stick and the knob jump
                // there, so this update reports zero.
                startPos = eventData.pressPosition;
                transform.position = startPos;
                joystickButton.position = startPos;
            }
            else
            {
                joystickButton.position = eventData.pressPosition;
            }

            UpdateVirtualAxes(joystickButton.position);
        }


        public void OnPointerUp(PointerEventData eventData)
        {
            // joystickButton is set only in Start, and OnDisable calls this with null event data,
            // so the guard covers a disable before Start; eventData is never read here.
            if (joystickButton != null)
            {
                if (ghost)
                {
                    button.color = new Color(1, 1, 1, 0);
                    circle.color = new Color(1, 1, 1, 0);
                }

                joystickButton.position = startPos;
                UpdateVirtualAxes(startPos);
            }
        }

        private void OnDisable()
        {
            OnPointerUp(null);
        }


        private void OnDestroy()
        {
            // remove the joysticks from the cross platform input
            if (useX)
            {
                // An axis exists only if its flag was set in CreateVirtualAxes, so the same flags
                // guard these calls.
                horizontalVirtualAxis.Remove();
            }
            if (useY)
            {
                verticalVirtualAxis.Remove();
            }
            InternetStatusManager.BeforeSpeedUp -= InternetStatusManagerOnBeforeSpeedUp;
        }
    }
}
