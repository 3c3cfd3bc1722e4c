/*
 * Runs the arena selection screen. Init hands the location settings to each ArenaCell and keeps
 * the index of the cell that reports itself current, and OpenCurrent scrolls that cell to the
 * middle. Show(rightIndex) runs an unlock: it unlocks the cells before rightIndex, centers the
 * target and disables scrolling until the cell's own animation enables it again. The close and
 * arrow buttons do nothing while ArenaCell.isAnimNow is set.
 */
using Io.Ads;
using Io.Helpers.SaveSystem;
using Io.Location.Arenas;
using Io.Sounds;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Io.UI.Main
{
    public class ArenaSelect : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Text trophyCount;
        [SerializeField] private Transform content;
        
        /// <summary>
        /// The child count of content, used as the step size of the arrow buttons.
        /// </summary>
        private int totalCount = 0;
        /// <summary>
        /// Index of the current cell, set by Init, Show and Open.
        /// </summary>
        private int current = 0;

        [SerializeField]private int neededIndex = 0;
        public void Start()
        {
            totalCount = content.childCount;
        }

        public void Init(Location.LocationSettings settings)
        {
            totalCount = content.childCount;
            ArenaCell[] cells = GetComponentsInChildren<ArenaCell>();

            // The index recorded is the position in this array of found cells.
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].Init(settings))
                {
                    current = i;
                }
            }
        }


        /// <summary>
        /// Scrolls so the current cell sits in the middle of the viewport. With padding 20, width
        /// 200, spacing 10, index 3 and viewport 600, the offset is 20 + 600 + 30 + 100 - 300 =
        /// 450; with content width 1400 the range is 800, giving 0.5625.
        /// </summary>
        public void OpenCurrent()
        {
            // The content is taken as the first child of the scroll view's first child.
            var contentRect = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            var layoutGroup = contentRect.GetComponent<HorizontalLayoutGroup>();

            // Every cell is taken to be as wide as the current one.
            float width = contentRect.transform.GetChild(current).GetComponent<RectTransform>().sizeDelta.x;
            var needPos = layoutGroup.padding.left + width * current + layoutGroup.spacing * current +
                          width / 2 -
                          scrollRect.GetComponent<RectTransform>().sizeDelta.x / 2;
            // The offset is clamped to the scroll range (content width less viewport width) so the
            // normalized value is never above 1. A negative offset is not clamped.
            var range = contentRect.sizeDelta.x - scrollRect.GetComponent<RectTransform>().sizeDelta.x;
            if (needPos > range)
            {
                needPos = range;
            }

            // A zero scroll range would divide by zero, so the position falls back to the left
            // end.
            if (range > 0)
            {
                scrollRect.horizontalNormalizedPosition = needPos / range;
            }
            else
            {
                scrollRect.horizontalNormalizedPosition = 0;
            }


            RefreshTrohpy();
        }

        /// <summary>
        /// Kill the King and Smash keep their own trophy records, and every other mode uses the
        /// main count.
        /// </summary>
        public void RefreshTrohpy()
        {
            switch (ArenaHelper.currentMode)
            {
                case Mode.KillTheKing:

                    trophyCount.text = Saver.GetCurrenetSave().kingTrophy.Trophy.ToString();
                    break;
                case Mode.Smash:
                    trophyCount.text = Saver.GetCurrenetSave().smashTrophy.Trophy.ToString();
                    break;
                default:
                    trophyCount.text = Saver.GetCurrenetSave().Trophy.ToString();
                    break;
            }

            totalCount = content.childCount;
        }

        public void OnClose()
        {
            if(ArenaCell.isAnimNow) return;
            UILayout.SetLayoutActive(UILayout.Layout.ArenaSelect, false);
            UILayout.SetLayoutActive(UILayout.Layout.EndGame, true);
        }

        /// <summary>
        /// The step is 1% of the scroll range per child, so with 10 children each press moves 0.1,
        /// clamped at 0.
        /// </summary>
        public void MoveLeft()
        {
            if(ArenaCell.isAnimNow) return;
            if (scrollRect.horizontalNormalizedPosition - totalCount * 0.01f > 0)
            {
                scrollRect.horizontalNormalizedPosition -= totalCount * 0.01f;
            }
            else
            {
                scrollRect.horizontalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// Same step size as MoveLeft, clamped at 1.
        /// </summary>
        public void MoveRight()
        {
            if(ArenaCell.isAnimNow) return;
            if (scrollRect.horizontalNormalizedPosition + totalCount * 0.01f < 1)
            {
                scrollRect.horizontalNormalizedPosition += totalCount * 0.01f;
            }
            else
            {
                scrollRect.horizontalNormalizedPosition = 1;
            }
        }

        /// <summary>
        /// Scrolling is disabled here, and the cell's Move coroutine enables it again when it ends.
        /// </summary>
        public void Show(int rightIndex)
        {
            RefreshTrohpy();
            scrollRect.enabled = false;
            var contentRect = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            var layoutGroup = contentRect.GetComponent<HorizontalLayoutGroup>();

            float width = contentRect.transform.GetChild(rightIndex).GetComponent<RectTransform>().sizeDelta.x;
            var needPos = layoutGroup.padding.left + width * rightIndex + layoutGroup.spacing * rightIndex +
                          width / 2 -
                          scrollRect.GetComponent<RectTransform>().sizeDelta.x / 2;
            var range = contentRect.sizeDelta.x - scrollRect.GetComponent<RectTransform>().sizeDelta.x;
            if (needPos > range)
            {
                needPos = range;
            }

            // Unlike OpenCurrent, this has no guard for a zero scroll range.
            scrollRect.horizontalNormalizedPosition = needPos / range;
            // With rightIndex 3, cells 0 and 1 get OpenLight and cell 2 gets Open, so Show on cell
            // 3 then fades the marker away from cell 2.
            for (var i = 0; i < rightIndex; i++)
            {
                if (i == rightIndex - 1)
                {
                    scrollRect.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<ArenaCell>().Open();
                }
                else
                {
                    scrollRect.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<ArenaCell>().OpenLight();
                }
            }

            current = rightIndex;
            scrollRect.transform.GetChild(0).GetChild(0).GetChild(rightIndex).GetComponentInChildren<ArenaCell>().Show();
        }

        /// <summary>
        /// Shifts the current marker from the previous cell without animation, so rightIndex must
        /// be at least 1.
        /// </summary>
        public void Open(int rightIndex)
        {
            current = rightIndex;
            var contentRect = scrollRect.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
            contentRect.transform.GetChild(rightIndex - 1).GetComponent<ArenaCell>().Old();
            contentRect.transform.GetChild(rightIndex).GetComponent<ArenaCell>().Open();
        }
    }
}
