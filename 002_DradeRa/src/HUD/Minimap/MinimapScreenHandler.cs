/*
 * Moves a minimap RectTransform between a left and a right placeholder and scales it. SetSide
 * reparents it under the chosen placeholder, moves its pivot to that side's bottom corner and
 * zeroes its anchored position; SwapSide flips to the other side, and SetSize maps a percentage to
 * a uniform scale between 0.5 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HUD.Minimap
{
    public class MinimapScreenHandler: MonoBehaviour
    {
        [SerializeField]
        private RectTransform _minimapTransform;
        [SerializeField]
        private RectTransform _leftPlaceholder;
        [SerializeField]
        private RectTransform _rightPlaceholder;
        
        private MinimapSide _currentMapSide;
        private const float MIN_SCALE = 0.5f;
        private const float MAX_SCALE = 1f;

        private static Vector2 _leftPivot = new Vector2(0, 0);
        private static Vector2 _rightPivot = new Vector2(1, 0);

        [ContextMenu("SwapSide")]
        public void SwapSide()
        {
            var side = _currentMapSide == MinimapSide.Left ? MinimapSide.Right : MinimapSide.Left;
            SetSide(side);
        }
        
        /// <summary>
        /// The value is clamped to 0–100 and divided by 100 to give Lerp's t. So 50
        /// gives a scale of 0.75, and 100 gives 1.
        /// </summary>
        public void SetSize(float sizePercentage)
        {
            sizePercentage = Mathf.Clamp(sizePercentage, 0f, 100f);
            
            var targetValue = Mathf.Lerp(MIN_SCALE, MAX_SCALE, sizePercentage / 100f);
            _minimapTransform.transform.localScale = new Vector3(targetValue, targetValue, targetValue);
        }
        
        public void SetSide(MinimapSide minimapSide)
        {
            // _currentMapSide starts at the enum's default value, so asking for that side before
            // any move returns here without reparenting.
            if(_currentMapSide == minimapSide)
                return;
            
            var targetPlaceHolder = GetMinimapPlaceHolder(minimapSide);
            // SetParent keeps the world position by default; zeroing anchoredPosition afterwards
            // puts the pivot on the new placeholder's anchor.
            _minimapTransform.transform.SetParent(targetPlaceHolder);
            _minimapTransform.pivot = GetMinimapPivot(minimapSide);
            _minimapTransform.anchoredPosition = Vector2.zero;
            // Rebuilds the layout in this frame instead of waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_minimapTransform);
            _currentMapSide = minimapSide;
        }

        private RectTransform GetMinimapPlaceHolder(MinimapSide side)
        {
            return side switch 
            {
                MinimapSide.Right => _rightPlaceholder,
                MinimapSide.Left => _leftPlaceholder,
                _ => _rightPlaceholder
            };
        }
        
        private Vector2 GetMinimapPivot(MinimapSide side)
        {
            return side switch 
            {
                MinimapSide.Right => _rightPivot,
                MinimapSide.Left => _leftPivot,
                _ => _rightPivot
            };
        }
    }
}
