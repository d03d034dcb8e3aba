/*
 * Common base that binds each camera state to the OrthoCameraController it drives, exposed as
 * Context.
 */
using UnityEngine;
using Common.States;

namespace Common.CameraManagement.Orthogonal.States
{
    public abstract class CameraBaseState : StateBase<OrthoCameraController>
    {
        protected CameraBaseState(OrthoCameraController cameraController)
            : base(cameraController)
        {
        }
    }
}
