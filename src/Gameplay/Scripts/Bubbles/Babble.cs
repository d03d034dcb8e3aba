/*
 * Shows a speech bubble for ShowTime seconds using a scale tween. StartShow activates the object
 * and plays the tween forward. EndTween after the forward tween starts the countdown, Update calls
 * Hide when the countdown runs out, and EndTween after the reverse tween deactivates the object.
 */
using UnityEngine;

namespace Gameplay.Scripts.Bubbles
{
    public class Babble : MonoBehaviourExt
    {
        public TweenScale Tween;
        public float ShowTime = 3f;
        private float _duration = 0f;
        private bool _isShow;
        
        private bool _startTweenProcess;
        private bool _endTweenProcess;

        public bool IsActive
        {
            get; private set;
        }

        protected void Update()
        {
            if (_isShow)
            {
                _duration += Time.deltaTime;
                if (_duration > ShowTime)
                {
                    Hide();
                }
            }
        }

        public void StartShow()
        {
            IsActive = true;
            
            _duration = 0f;
            _isShow = false;
            gameObject.SetActive(true);

            _endTweenProcess = false;
            _startTweenProcess = true;
            Tween.PlayForward();
        }
        
        public void Hide()
        {
            _isShow = false;
            _startTweenProcess = false;
            _endTweenProcess = true;
            Tween.PlayReverse();
        }
        
        public void EndTween()
        {
            // The two flags record which tween just ended. Hide clears the start flag, so hiding
            // during the intro ends in deactivation.
            if (_startTweenProcess)
            {
                _startTweenProcess = false;
                _isShow = true;
            }
            else if (_endTweenProcess)
            {
                _endTweenProcess = false;
                gameObject.SetActive(false);
                IsActive = false;
            }
        }
    }
}
