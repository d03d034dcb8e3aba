/*
 * Static access point to the world, HUD and map cameras. Each Awake overwrites the static
 * instance, so the last one awakened wins.
 */
using UnityEngine;
using Common.CameraManagement.Orthogonal;

namespace Common.CameraManagement
{
    public class CameraProvider : MonoBehaviourExt
    {

        private static CameraProvider instance;
        public static CameraProvider Instance
        {
            get { return instance; }
        }

        public Camera CameraWorld;
        public Camera CameraHUD;
        public Camera MapCamera;

        private void Awake()
        {
            instance = this;
        }

    }
}
