/*
 * Screen-space health bar for one target. It subscribes to the target's health events, sets the
 * fill at once and tweens a trailing fill, and on each frame places itself above the target. With
 * autoHide, it shows only for three seconds after a change.
 */
using DG.Tweening;
using Interface;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HealthBarWidget : MonoBehaviour
    {
        public GameObject root;
        public Image fill;
        public Image delayFill;
        public bool autoHide = true;
        public bool followSource = true;

        /// <summary>
        /// Starts far in the past so the bar begins hidden.
        /// </summary>
        private float _lastHealthChangedTime = -99f;
        private GameObject _target;
        private Camera _mainCamera;
        private IHealthHUD _health;

        private void Awake()
        {
            _mainCamera = Camera.main;
            root.SetActive(false);
        }

        public void Setup(GameObject target, IHealthHUD health)
        {
            _target = target;
            _health = health;
            _health.OnHealthChanged += OnHealthChanged;
            // Amount 0 sets the fill to the current health without tweening or showing the bar.
            OnHealthChanged(0);
        }

        public void Dispose()
        {
            // Must pair with an earlier Setup, since it unsubscribes from the stored health
            // source.
            _health.OnHealthChanged -= OnHealthChanged;
            _target = null;
            _health = null;
        }

        private void Update()
        {
            if (_target == null)
            {
                return;
            }

            var visible = !autoHide;
            if (Time.time - _lastHealthChangedTime < 3f)
            {
                visible = true;
            }

            root.SetActive(visible);

            if (visible && followSource)
            {
                var position = _target.transform.position;
                // Raises the anchor by the health source's bar height, then converts the world
                // point to screen pixels for this widget's position.
                position.y += _health.HealthBarY;
                transform.position = _mainCamera.WorldToScreenPoint(position);
            }
        }
        
        private void OnHealthChanged(int amount)
        {
            // The cast avoids integer division. Example: 30 of 120 gives 0.25.
            var percent = (float) _health.CurrentHealth / _health.MaxHealth;
            fill.fillAmount = percent;
            if (amount == 0)
            {
                return;
            }

            // The trailing fill catches up over 0.6 seconds, so the lost or gained part stays
            // visible briefly.
            delayFill.DOFillAmount(percent, 0.6f);
            _lastHealthChangedTime = Time.time;
        }
    }
}
