/*
 * Holds one fixed snapshot of the movement axes and the jump and fire buttons. Only the
 * constructor sets the values, and the character code reads them through getters.
 */
using UnityEngine;

namespace PelnoNor
{
    [System.Serializable]
    public class csInputState : IInputState 
    {
        private float _horizontalAxis;
        private float _verticalAxis;
        private bool _buttonJump;
        private bool _buttonFire;

        public csInputState(float _horizontalAxis, float _verticalAxis, bool _buttonJump, bool _buttonFire)
        {
            this._horizontalAxis = _horizontalAxis;
            this._verticalAxis = _verticalAxis;
            this._buttonJump = _buttonJump;
            this._buttonFire = _buttonFire;
        }

        /// <summary>
        /// The character code treats a negative value as left, a positive one as right, and exactly
        /// 0 as no movement.
        /// </summary>
        public float GetHorizontalAxis()
        {
            return _horizontalAxis;
        }

        public float GetVerticalAxis()
        {
            return _verticalAxis;
        }

        public bool GetButtonJump()
        {
            return _buttonJump;
        }

        public bool GetButtonFire()
        {
            return _buttonFire;
        }
    }
}
