/*
 * Presents editor mouse input and the first device touch through one interface: touch phase,
 * screen position, movement since the last read, and world position. On a device only finger index
 * 0 is read. In the editor, GetTouchPosition and GetDeltaPosition share PreviousPosition. A press
 * must therefore go through GetTouchPosition before GetDeltaPosition for the first delta to start
 * at the press.
 */
namespace Unlight.Utils
{
	using UnityEngine;

    /// <summary>
    /// 入力ヘルパー
    /// </summary>
    public static class InputUtils
    {
        private static Vector3 TouchPosition   = Vector3.zero;
        /// <summary>
        /// In the editor this is the last mouse position read; on a device it only carries the
        /// returned touch delta.
        /// </summary>
        private static Vector3 PreviousPosition = Vector3.zero;

        /// <summary>
        /// タッチ情報を取得
        /// </summary>
        /// <returns>タッチ情報</returns>
        public static TouchInfo GetTouch()
        {
            if (Application.isEditor)
            {
                // Button-down is tested first because GetMouseButton is also true on the press
                // frame. On the release frame GetMouseButton is false, so Ended is reached.
                if (Input.GetMouseButtonDown(0))
                {
                    return TouchInfo.Began;
                }
                else if (Input.GetMouseButton(0))
                {
                    return TouchInfo.Moved;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    return TouchInfo.Ended;
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    // The cast maps by number: TouchPhase Began 0, Moved 1, Stationary 2, Ended 3
                    // and Canceled 4 become the TouchInfo members with those values.
                    return (TouchInfo)Input.GetTouch(0).phase;
                }
            }

            return TouchInfo.None;
        }

        /// <summary>
        /// 座標を取得
        /// </summary>
        /// <returns>座標</returns>
        public static Vector3 GetTouchPosition()
        {
            if (Application.isEditor)
            {
                // The mouse counts only while the button is pressed, held or released this frame.
                // A press stores the position so the next GetDeltaPosition measures from there;
                // while dragging it is left to GetDeltaPosition, so a delta read after it is not zero.
                if (GetTouch() != TouchInfo.None)
                {
                    if (GetTouch() == TouchInfo.Began) PreviousPosition = Input.mousePosition;
                    return Input.mousePosition;
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    TouchPosition.x = touch.position.x;
                    TouchPosition.y = touch.position.y;
                    return TouchPosition;
                }
            }

            // Zero also means no input, so check GetTouch instead of treating the origin as a
            // touch.
            return Vector3.zero;
        }

        /// <summary>
        /// 変位量を取得
        /// </summary>
        /// <returns>変位量</returns>
        public static Vector3 GetDeltaPosition()
        {
            if (Application.isEditor)
            {
                if (GetTouch() != TouchInfo.None)
                {
                    Vector3 position = Input.mousePosition;
                    // For example, a press stored (100, 50); next frame at (110, 45) this returns
                    // (10, -5) and stores (110, 45), so a second call that frame returns zero.
                    Vector3 deltaPosition = position - PreviousPosition;
                    PreviousPosition = position;
                    return deltaPosition;
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    // Unity's per-frame delta is used, so repeated calls in one frame return the
                    // same value.
                    PreviousPosition.x = touch.deltaPosition.x;
                    PreviousPosition.y = touch.deltaPosition.y;
                    return PreviousPosition;
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// シーンGUI用の入力位置取得
        /// </summary>
        /// <returns>入力位置</returns>
        public static Vector3 GetTouchWorldPosition(Camera camera)
        {
            // The screen point has z 0, and ScreenToWorldPoint reads z as distance from the
            // camera, so the result lies on the camera's plane.
            return camera.ScreenToWorldPoint(GetTouchPosition());
        }
    }
}
