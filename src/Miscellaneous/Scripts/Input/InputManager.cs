/*
 * Turns mouse buttons and touches into Manipulator objects kept in capturedManipulators, which
 * other code queries through GetAnyManipulator and GetAllManipulators, and raises OnDoubleTap. All
 * work runs in LateUpdate, so queries made in the next frame's Update see the phases set here.
 * Released manipulators are dropped only at the start of the next LateUpdate, which keeps an Ended
 * or Canceled phase visible for one frame. Presses that start over a registered UI collider are
 * not captured. A tap released quickly and almost in place becomes a double-tap candidate, and a
 * later candidate that starts near an earlier one is reported as a double tap.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace Miscellaneous.Scripts.Input
{
    /// <summary>
    /// Manager for processing input from mouse and touches.
    /// </summary>
    public class InputManager : MonoBehaviourExt
    {
        #region Private variables

        /// <summary>
        /// Set by Awake; the static queries dereference it without a null check, so an InputManager
        /// must have run Awake before they are called.
        /// </summary>
        private static InputManager instance;
        /// <summary>
        /// Tracked manipulators in capture order; a lookup by Id returns the first match.
        /// </summary>
        private readonly List<Manipulator> capturedManipulators = new List<Manipulator>();
        /// <summary>
        /// Manipulators that ended or were canceled, removed from the captured list at the start of
        /// the next LateUpdate.
        /// </summary>
        private readonly List<Manipulator> releasedManipulators = new List<Manipulator>();
        /// <summary>
        /// Released taps that are still eligible to form a double tap.
        /// </summary>
        private readonly List<Manipulator> possibleDoubleTapManipulators = new List<Manipulator>();
        /// <summary>
        /// Taps already reported as the later half of a double tap, with the Time.time of the
        /// report. They are kept DoubleTapStorageTime seconds so that ContainsKey skips them.
        /// </summary>
        private readonly Dictionary<Manipulator, float> doubleTapManipulators = new Dictionary<Manipulator, float>();

        #endregion

        #region Public variables

        /// <summary>
        /// Count of mouse buttons.
        /// </summary>
        public int MouseButtonsCount = 5;

        /// <summary>
        /// Min delta position for calculate moved phase of cursor.
        /// </summary>
        public float MinDeltaPositionForMouse = 1f;

        /// <summary>
        /// Max count of captured touches.
        /// </summary>
        public int MaxCapturedTouches = 10;

        /// <summary>
        /// Threshold for calculate double tap in pixels.
        /// </summary>
        public float DoubleTapThresholdDeltaPosition = 10f;

        /// <summary>
        /// Delay between every tap in double tap in seconds.
        /// </summary>
        public float DoubleTapDelayBetweenTaps = 0.19f;

        /// <summary>
        /// Storage time for double tap in seconds.
        /// </summary>
        public float DoubleTapStorageTime = 1f;

        /// <summary>
        /// If true, then the input is disable.
        /// </summary>
        public bool DisableInput;

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when on double tap.
        /// </summary>
        public event EventHandler<EventArgs<IManipulator>> OnDoubleTap;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the instance of input manager.
        /// </summary>
        /// <value>The instance.</value>
        public static InputManager Instance
        {
            get { return instance; }
        }

        #endregion

        protected void Awake()
        {
            instance = this;
        }

        protected void LateUpdate()
        {
            // Runs before input is read, so last frame's releases are dropped and the eligibility
            // of held manipulators is updated first.
            ProcessingCapturedManipulators();
            if (DisableInput)
            {
                // Cancels every captured manipulator, and they leave the list on the next frame;
                // nothing new is captured while the flag is set.
                RemoveCapturedManipulators();
            }
            else
            {
                // The mouse is read only off Android and iOS; on those platforms touches are the
                // only source.
                if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                    ProcessingMouse();
                ProcessingTouches();

                RemoveOutdatedPossibleDoubleTapManipulators();
                ProcessingDoubleTap();
                RemoveOutdatedDoubleTaps();
            }
        }

        /// <summary>
        /// Processing mouse buttons.
        /// </summary>
        private void ProcessingMouse()
        {
            // A mouse button uses its index as Id, the same key GetCapturedManipulator uses for
            // touch finger ids. It is handled in the frame it goes down, while held, and in the
            // frame it comes up.
            for (int i = 0; i < MouseButtonsCount; i++)
            {
                if (InputGetMouse(i))
                {
                    Manipulator manipulator;
                    if (!(GetCapturedManipulator(i, out manipulator)))
                    {
                        // This check repeats every frame in which no manipulator exists for the
                        // button, so a held button dragged off the UI is captured from that frame
                        // on.
                        if (CheckClickInUISpace(UnityEngine.Input.mousePosition))
                        {
                            continue;
                        }
                        manipulator = new Manipulator(i, UnityEngine.Input.mousePosition, true);
                        capturedManipulators.Add(manipulator);
                    }

                    // Setting Position updates DeltaPosition and PathTraveled. For a new
                    // manipulator the position is unchanged, so both stay zero.
                    manipulator.Position = UnityEngine.Input.mousePosition;
                    GetPhaseToMouse(manipulator);
                }
            }
        }

        private bool InputGetMouse(int id)
        {
            return UnityEngine.Input.GetMouseButtonDown(id) || UnityEngine.Input.GetMouseButton(id) ||
                   UnityEngine.Input.GetMouseButtonUp(id);
        }

        /// <summary>
        /// Gets the manipulator phase and set to manipulator.
        /// </summary>
        /// <param name="manipulator">The manipulator.</param>
        private void GetPhaseToMouse(Manipulator manipulator)
        {
            if (UnityEngine.Input.GetMouseButtonDown(manipulator.Id))
            {
                manipulator.Phase = ManipulatorPhase.Began;
            }
            else if (UnityEngine.Input.GetMouseButtonUp(manipulator.Id))
            {
                // Queued for removal on the next LateUpdate; the Ended phase is readable until
                // then.
                releasedManipulators.Add(manipulator);
                manipulator.Phase = ManipulatorPhase.Ended;
            }
            else if (UnityEngine.Input.GetMouseButton(manipulator.Id))
            {
                // A held button that moved less than MinDeltaPositionForMouse pixels since the
                // last frame is Stationary; with the default of 1, a 0.5 px move counts as
                // Stationary.
                if (manipulator.DeltaPosition.magnitude < MinDeltaPositionForMouse)
                {
                    manipulator.Phase = ManipulatorPhase.Stationary;
                }
                else
                {
                    manipulator.Phase = ManipulatorPhase.Moved;
                }
            }
            else
            {
                manipulator.Phase = ManipulatorPhase.Canceled;
            }
        }

        /// <summary>
        /// Processing touches events.
        /// </summary>
        private void ProcessingTouches()
        {
            // New touches are added after the loop, so the captured list does not change while
            // touches are being matched against it.
            List<Manipulator> newManipulators = new List<Manipulator>();
            foreach (var touch in UnityEngine.Input.touches)
            {
                Manipulator manipulator;
                if (!GetCapturedManipulator(touch.fingerId, out manipulator))
                {
                    // An uncaptured touch is adopted only in its Began frame. A touch that started
                    // over UI, or that was dropped by the cap, stays untracked until it is lifted.
                    if (touch.phase != TouchPhase.Began)
                    {
                        continue;
                    }

                    if (CheckClickInUISpace(touch.position))
                    {
                        continue;
                    }

                    manipulator = new Manipulator(touch.fingerId, touch.position, true);
                    newManipulators.Add(manipulator);
                }
                manipulator.Position = touch.position;
                SetPhaseToTouch(manipulator, touch);
            }
            foreach (var manipulator in newManipulators)
            {
                // The cap is tested before each add, so adding stops once more than
                // MaxCapturedTouches manipulators are active. With the default of 10, an 11th can
                // still be added.
                if (capturedManipulators.Count - releasedManipulators.Count > MaxCapturedTouches)
                {
                    break;
                }
                capturedManipulators.Add(manipulator);
            }
        }

        /// <summary>
        /// Sets the manipulator phase from touch .
        /// </summary>
        /// <param name="manipulator">The manipulator.</param>
        /// <param name="touch">The touch.</param>
        private void SetPhaseToTouch(Manipulator manipulator, UnityEngine.Touch touch)
        {
            // Ended and Canceled touches are queued for removal; the other phases map one to one.
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    manipulator.Phase = ManipulatorPhase.Began;
                    break;
                case TouchPhase.Canceled:
                    manipulator.Phase = ManipulatorPhase.Canceled;
                    releasedManipulators.Add(manipulator);
                    break;
                case TouchPhase.Ended:
                    manipulator.Phase = ManipulatorPhase.Ended;
                    releasedManipulators.Add(manipulator);
                    break;
                case TouchPhase.Moved:
                    manipulator.Phase = ManipulatorPhase.Moved;
                    break;
                case TouchPhase.Stationary:
                    manipulator.Phase = ManipulatorPhase.Stationary;
                    break;
            }
        }

        private bool CheckClickInUISpace(Vector3 screenPoint)
        {
            // Without a UISpaceScreenManager nothing counts as UI, so every press can be captured.
            return UISpaceScreenManager.Active &&
                   UISpaceScreenManager.Instance.Intersects(screenPoint);
        }

        /// <summary>
        /// Gets the manipulator with id.
        /// </summary>
        /// <param name="fingerId">The finger id.</param>
        /// <param name="manipulator">The manipulator.</param>
        /// <returns>true, if manipulator exits, false otherwise.</returns>
        private bool GetCapturedManipulator(int fingerId, out Manipulator manipulator)
        {
            manipulator = null;
            foreach (var captured in capturedManipulators)
            {
                if (captured.Id == fingerId)
                {
                    manipulator = captured;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Processing the captured manipulators.
        /// </summary>
        private void ProcessingCapturedManipulators()
        {
            RemoveReleasedManipulators();

            foreach (var manipulator in capturedManipulators)
            {
                if (!manipulator.IsPossibleFisrtTapInDoubleTap)
                {
                    continue;
                }

                // A held manipulator stops being eligible once it is older than
                // DoubleTapDelayBetweenTaps or has travelled more than
                // DoubleTapThresholdDeltaPosition pixels in total. With the defaults, 0.2 s or 12
                // px of travel rules it out.
                if (Time.time - manipulator.TimeStart > DoubleTapDelayBetweenTaps ||
                    manipulator.PathTraveled > DoubleTapThresholdDeltaPosition)
                {
                    manipulator.IsPossibleFisrtTapInDoubleTap = false;
                }
            }
        }

        /// <summary>
        /// Removes the captured manipulators.
        /// </summary>
        private void RemoveCapturedManipulators()
        {
            foreach (var manipulator in capturedManipulators)
            {
                manipulator.Phase = ManipulatorPhase.Canceled;
                manipulator.IsPossibleFisrtTapInDoubleTap = false;
                releasedManipulators.Add(manipulator);
            }
        }

        /// <summary>
        /// Removes the released manipulators from captured manipulators.
        /// </summary>
        private void RemoveReleasedManipulators()
        {
            foreach (var manipulator in releasedManipulators)
            {
                if (manipulator != null)
                {
                    capturedManipulators.Remove(manipulator);
                    // Only released manipulators that are still eligible become double-tap
                    // candidates.
                    if (manipulator.IsPossibleFisrtTapInDoubleTap)
                    {
                        possibleDoubleTapManipulators.Add(manipulator);
                    }
                }
            }
            releasedManipulators.Clear();
        }

        /// <summary>
        /// Removes the outdated possible double tap manipulators.
        /// </summary>
        private void RemoveOutdatedPossibleDoubleTapManipulators()
        {
            foreach (var manipulator in possibleDoubleTapManipulators)
            {
                // Age is measured from the tap's start, so a candidate expires
                // DoubleTapDelayBetweenTaps seconds after it began, however soon it was released.
                if (Time.time - manipulator.TimeStart > DoubleTapDelayBetweenTaps)
                {
                    manipulator.IsPossibleFisrtTapInDoubleTap = false;
                }
            }
            possibleDoubleTapManipulators.RemoveAll(x => !x.IsPossibleFisrtTapInDoubleTap);
        }

        /// <summary>
        /// Processing the double taps.
        /// </summary>
        private void ProcessingDoubleTap()
        {
            // Pairs each candidate with an eligible candidate that started earlier and whose start
            // lies within the pixel threshold; the later tap is reported. With the defaults: tap A
            // starts at 1.00 s, and tap B starts at 1.12 s, 4 px away, and is released. On the
            // frame B becomes a candidate, about 1.16 s, A is still eligible (0.16 < 0.19), so B
            // is reported.
            foreach (var firstManipulator in possibleDoubleTapManipulators)
            {
                if (doubleTapManipulators.ContainsKey(firstManipulator))
                {
                    continue;
                }
                foreach (var manipulator in possibleDoubleTapManipulators)
                {
                    if (!manipulator.IsPossibleFisrtTapInDoubleTap)
                    {
                        continue;
                    }

                    if (firstManipulator != manipulator && firstManipulator.TimeStart > manipulator.TimeStart)
                    {
                        var length = (firstManipulator.PositionStart - manipulator.PositionStart).magnitude;
                        if (length < DoubleTapThresholdDeltaPosition)
                        {
                            // Clearing the flag makes RemoveAll drop this tap next frame, and the
                            // break stops it from pairing twice. The earlier tap keeps its flag
                            // until it expires.
                            firstManipulator.IsDoubleTap = true;
                            firstManipulator.IsPossibleFisrtTapInDoubleTap = false;
                            doubleTapManipulators.Add(firstManipulator, Time.time);
                            OnOnDoubleTap(firstManipulator);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the outdated double taps.
        /// </summary>
        private void RemoveOutdatedDoubleTaps()
        {
            // Keys are collected first because a Dictionary cannot be changed while it is being
            // enumerated.
            List<Manipulator> deletedManipulators = new List<Manipulator>();
            foreach (var keyValuePair in doubleTapManipulators)
            {
                if (Time.time - keyValuePair.Value > DoubleTapStorageTime)
                {
                    deletedManipulators.Add(keyValuePair.Key);
                }
            }
            foreach (var deletedManipulator in deletedManipulators)
            {
                doubleTapManipulators.Remove(deletedManipulator);
            }
        }

        /// <summary>
        /// Gets the any manipulators with manipulator phase.
        /// </summary>
        /// <param name="manipulatorPhase">The manipulator phase.</param>
        /// <param name="manipulator">The manipulator.</param>
        /// <returns>True, if manipulator with phase exits, false otherwise.</returns>
        public static bool GetAnyManipulator(ManipulatorPhase manipulatorPhase, out IManipulator manipulator)
        {
            manipulator = null;
            foreach (var manipulatorItem in Instance.capturedManipulators)
            {
                // Phase is tested as a bit mask, so one query can combine several phases; the
                // first captured manipulator that matches is returned.
                if ((manipulatorItem.Phase & manipulatorPhase) != 0)
                {
                    manipulator = manipulatorItem;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the all manipulators with manipulator phase.
        /// </summary>
        /// <param name="manipulatorPhase">The manipulator phase.</param>
        /// <param name="manipulator">The manipulator.</param>
        /// <returns>True, if manipulators with phase exits, false otherwise.</returns>
        public static bool GetAllManipulators(ManipulatorPhase manipulatorPhase, out List<IManipulator> manipulator)
        {
            // The out list is always created, empty when nothing matches.
            manipulator = new List<IManipulator>();
            foreach (var manipulatorItem in Instance.capturedManipulators)
            {
                if ((manipulatorItem.Phase & manipulatorPhase) != 0)
                {
                    manipulator.Add(manipulatorItem);
                }
            }
            return manipulator.Count > 0;
        }

        /// <summary>
        /// Raises the on double tap event.
        /// </summary>
        /// <param name="manipulator">The manipulator.</param>
        protected virtual void OnOnDoubleTap(IManipulator manipulator)
        {
            // The delegate is copied first, so the null check and the call use the same handler
            // list.
            var handler = OnDoubleTap;
            if (handler != null)
            {
                handler(this, new EventArgs<IManipulator>(manipulator));
            }
        }
    }
}
