/*
 * Jitters this transform's local position around a saved rest position from a coroutine, then puts
 * it back. This runs until the time budget runs out or StopShaking is called. ShakeTrigger starts
 * or restarts the run, and UpdateIntensity changes the radius of later hops mid-run.
 */
using UnityEngine;

namespace ToolScripts
{
    public class Shake : MonoBehaviour
    {
        private Coroutine _activeShakeCoroutine;

        private float _time;
        private float _intensity;

        private Vector3 _defaultPosition;
        private System.Action _onCompleteCallback;


        public void ShakeTrigger(float time, float intensity, System.Action onCompleteCallback = null)
        {
            _time = time;
            _intensity = intensity;
            _onCompleteCallback = onCompleteCallback;

            // On a restart the rest position is restored first, so a position taken mid-shake is
            // never saved as rest.
            if (_activeShakeCoroutine != null)
            {
                StopCoroutine(_activeShakeCoroutine);
                transform.localPosition = _defaultPosition;
            }
            else
                _defaultPosition = transform.localPosition;

            _activeShakeCoroutine = StartCoroutine(ShakeTrigger());
        }

        public void ShakeTrigger(float intensity)
        {
            // Infinite time means the shake lasts until StopShaking.
            ShakeTrigger(Mathf.Infinity, intensity);
        }
        
        public void UpdateIntensity(float intensity)
        {
            this._intensity = intensity;
        }

        public void StopShaking()
        {
            _time = 0;
            _intensity = 0;
            // Ends the run without invoking the completion callback.
            StopAllCoroutines();
            _activeShakeCoroutine = null;
            transform.localPosition = _defaultPosition;
        }

        public bool IsActive => _time > 0;

        private System.Collections.IEnumerator ShakeTrigger()
        {
            while (_time > 0)
            {
                var singleMovementTime = Time.unscaledDeltaTime;
                var currentPosition = transform.localPosition;
                // Each hop targets a random point on a sphere of radius _intensity around the rest
                // position.
                var destPosition = _defaultPosition + Random.onUnitSphere * _intensity;
                var currentMovementTime = 0f;
                
                do
                {
                    yield return null;
                    currentMovementTime += Time.deltaTime;

                    transform.localPosition = Vector3.Lerp(currentPosition, destPosition, currentMovementTime / singleMovementTime);
                } while (singleMovementTime > currentMovementTime);

                // The budget drops by one hop's length, taken from the unscaled frame time at the
                // hop's start.
                _time -= singleMovementTime;
            }

            _onCompleteCallback?.Invoke();

            transform.localPosition = _defaultPosition;
            _activeShakeCoroutine = null;
        }
    }
}
