/*
 * Common base for the camera states. While a state is active it listens for double taps and keeps
 * the last one in DoubleTap. Start subscribes and Cleanup unsubscribes, so each state instance
 * sees only the taps that arrive between those two calls.
 */
using System;
using Common.States;
using UnityEngine;

using Miscellaneous.Scripts.Input;

namespace CameraManagement.GoldenRushCamera.States
{
    public abstract class GRCameraBaseState : StateBase<Common.CameraManagement.GRCameraController>
    {
        protected IManipulator DoubleTap;
        protected GRCameraBaseState(Common.CameraManagement.GRCameraController context)
            : base(context)
        {
           
        }

        public override void Start()
        {
            base.Start();
            InputManager.Instance.OnDoubleTap += OnDoubleTap;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            InputManager.Instance.OnDoubleTap -= OnDoubleTap;
        }

        private void OnDoubleTap(object sender, Common.EventArgs<IManipulator> e)
        {
            DoubleTap = e.Parametr1;
        }
    }
}
