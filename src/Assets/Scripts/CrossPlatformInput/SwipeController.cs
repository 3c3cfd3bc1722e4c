/*
 * Detects quick horizontal touch swipes each frame and exposes the result through
 * CurrentSwiperType on a lazily created singleton that survives scene loads. Update skips touches
 * in the lower half of the screen outside its middle band, records where and when a touch began,
 * and classifies the touch when it ends. A recognised swipe holds for that frame, and a frame that
 * produces no horizontal swipe falls through to None.
 */
using UnityEngine;

namespace Assets.Scripts.CrossPlatformInput
{
    public class SwipeController : MonoBehaviour
    {
        public SwipeType CurrentSwiperType = SwipeType.None;    // Swipe direction type

        private const float comfortZone = 0.5f; // Swipe direction controll sensetivity
        private const float minSwipeDist = 100.0f;  // Minimum swipe distance
        private const float maxSwipeTime = 0.5f;    // Swipe maximum period of time

        private bool couldBeSwipe;  // Did we find swipe
        private float startTime;    // Start swipe time
        private Vector2 startPos;   // Start swipe position

        public enum SwipeType
        {
            None,
            LeftSwipe,
            RightSwipe,
        }

        private static SwipeController instance;    // Swipe Controller singleton

        /// <summary>
        /// Swipe Contorller singleton
        /// </summary>
        public static SwipeController Instance
        {
            get
            {
                // First access creates a GameObject with this component and marks it
                // DontDestroyOnLoad, so one instance survives scene loads.
                if (instance == null)
                {
                    var temp = new GameObject(typeof(SwipeController).Name);
                    instance = temp.AddComponent<SwipeController>();
                    DontDestroyOnLoad(temp);
                }
                return instance;
            }
        }

        /// <summary>
        /// Detects swipe while its happening
        /// </summary>
        private void Update()
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                {
                    // In the lower half, only touches with x between width/3.3 and two thirds of
                    // the width count; on a 1080-wide screen that is about 327 to 720.
                    if(touch.position.y < Screen.height / 2f)
                    {
                        if(
                            touch.position.x <= Screen.width / 3.3f ||
                            touch.position.x >= Screen.width / 3f * 2f
                        )
                            continue;
                    }

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            couldBeSwipe = true;
                            startPos = touch.position;
                            // Start point and time are single shared fields, so with several
                            // touches the latest Began overwrites them.
                            startTime = Time.time;
                            break;
                        case TouchPhase.Ended:
                            float swipeTime = Time.time - startTime;
                            float swipeDist = (touch.position - startPos).magnitude;
                            // A swipe must end within 0.5 seconds and travel over 100 pixels; for
                            // example 200 pixels to the right in 0.3 seconds passes.
                            if (couldBeSwipe && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDist))
                            {
                                float deltaX = touch.position.x - startPos.x;
                                float deltaY = touch.position.y - startPos.y;

                                if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY)) //Horizontal swipe direction
                                {
                                    // A positive deltaX, a move to the right, yields LeftSwipe,
                                    // and a move to the left yields RightSwipe.
                                    var xDirCoef = Mathf.Sign(deltaX);
                                    if (xDirCoef > 0)
                                    {
                                        CurrentSwiperType = SwipeType.LeftSwipe;
                                        return;
                                    }
                                    else
                                    {
                                        CurrentSwiperType = SwipeType.RightSwipe;
                                        return;
                                    }
                                }
                                // A swipe that is mostly vertical returns here without changing
                                // CurrentSwiperType.
                                return;
                            }
                            break;
                    }
                }
            }

            // Reached when no touch produced a horizontal swipe this frame, so a result lasts only
            // one frame.
            CurrentSwiperType = SwipeType.None;
            return;
        }
    }
}
