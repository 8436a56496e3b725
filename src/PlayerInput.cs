/*
 * Tracks touch points by ID from frame to frame so each press can be claimed as a tap only once.
 * Update must be called once per frame with the current touches before the query methods run. A
 * press counts as an unused tap from the frame it starts until the caller marks it with
 * SetTouchAsAlreadyUsed or the finger lifts.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace SamuraiBeatdown
{
    public class PlayerInput
    {
        public static PlayerInput Instance; // singleton
        private const int MAX_TOUCHES = 128 + 2;

        private bool[] wasTouched = new bool[MAX_TOUCHES];
        private bool[] isTouched = new bool[MAX_TOUCHES];
        private bool[] touchAlreadyUsed = new bool[MAX_TOUCHES];

        private Vector2[] touchCurrentScreenPos = new Vector2[MAX_TOUCHES];


        public PlayerInput()
        {
        }

        /// <summary>
        /// Maps normalised touch coordinates to screen units with Y flipped. For example, X 0 gives
        /// half the screen width, Y 0.5 gives 0 and Y -0.5 gives the full height.
        /// </summary>
        Vector2 getScrPos(float  normalisedX, float normalisedY)
        {
            float xScrPos = normalisedX + 0.5f;
            float yScrPos = (normalisedY - 0.5f) * -1;
            return (new Vector2(xScrPos, yScrPos) * Game.Instance.ActualScreenSize);
        }

        public void Reset()
        {
            for (int i=0; i<MAX_TOUCHES; i++)
            {
                // Marking every ID as touched and used means a finger already down when Reset is
                // called is not treated as a new tap until it is lifted and pressed again.
                wasTouched[i] = true;
                isTouched[i] = true;
                touchAlreadyUsed[i] = true;
            }
        }

        // handle oldtouch and new touch
        public void Update(List<TouchData> all_touches)
        {
            for (int i = 0; i < MAX_TOUCHES; i++)
            {
                // isTouched is rebuilt from scratch on each call, so a touch missing from the list
                // or not in the Down state counts as released.
                wasTouched[i] = isTouched[i];
                isTouched[i] = false; // this is about to change to true for any active touches
            }

            foreach (TouchData touch in all_touches)
            {
                if (touch.Status == TouchStatus.Down)
                {
                    // Touch IDs index the arrays directly, so each must be below MAX_TOUCHES.
                    isTouched[touch.ID] = true;
                    if (!wasTouched[touch.ID]) // new touch!
                    {
                        // Only a fresh press clears the used flag. A held touch keeps whatever
                        // state it had.
                        touchAlreadyUsed[touch.ID] = false;
                    }
                    touchCurrentScreenPos[touch.ID] = getScrPos(touch.X, touch.Y);
                }
            }
        }


        // help function for the stuff below

        /// <summary>
        /// Whether any touch that hasn't been used yet is currently down
        /// </summary>
        public bool AnyTouch()
        {
            for (int i = 0; i < MAX_TOUCHES; ++i)
            {
                if (isTouched[i] && !touchAlreadyUsed[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the screen positions of all current taps that haven't been used yet
        /// </summary>
        public Dictionary<int, Vector2> GetTapPositions()
        {
            Dictionary<int, Vector2> taps = new Dictionary<int, Vector2>();

            for (int i=0; i<MAX_TOUCHES; ++i)
            {
                if (isTouched[i] && !touchAlreadyUsed[i])
                {
                    taps[i] = touchCurrentScreenPos[i];
                }
            }

            return taps;
        }

        public Dictionary<int, bool> GetTaps()
        {
            Dictionary<int, bool> taps = new Dictionary<int, bool>();

            for (int i = 0; i < MAX_TOUCHES; ++i)
            {
                if (isTouched[i] && !touchAlreadyUsed[i])
                {
                    // True means the tap lies right of the screen centre.
                    bool fromRight = (touchCurrentScreenPos[i].X > Game.Instance.XCentre);

                    taps[i] = fromRight;
                }
            }

            return taps;
        }



        public void SetTouchAsAlreadyUsed(int index)
        {
            // A lifted touch cannot be marked. Its used flag is cleared again on its next fresh
            // press anyway.
            if (isTouched[index])
            {
                touchAlreadyUsed[index] = true;
            }
        }
    }
}
