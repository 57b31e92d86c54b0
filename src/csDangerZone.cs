/*
 * Moves a left and a right hazard wall toward the center as the session progresses, and reports
 * whether a position lies near the borders. UpdateZone only sets target positions, and Update then
 * eases the walls toward those targets each frame.
 */
using UnityEngine;

namespace PelnoNor
{
    public partial class csDangerZone : MonoBehaviour, IDangeZone
    {
        [SerializeField]
        private Transform _left;
        [SerializeField]
        private Transform _right;
        [SerializeField]
        private Transform _leftBorder;
        [SerializeField]
        private Transform _rightBorder;

        private float _startX = 100.0f;
        private float _finishX = 10.0f;
        private Vector3 _leftPosition;
        private Vector3 _rightPosition;

        public void UpdateZone(float _progress)
        {
            // Progress 0 gives x = ±100 and progress 1 gives ±10; progress 0.5 gives targets
            // (-55,0,0) and (55,0,0), with Y and Z always zero.
            _leftPosition = -Vector3.right * Mathf.Lerp(_startX, _finishX, _progress);
            _rightPosition = Vector3.right * Mathf.Lerp(_startX, _finishX, _progress);
        }

        public bool WillBeInDangerZone(Vector3 _position)
        {
            // && binds tighter than ||. A position counts when it lies within one unit inside
            // either border or beyond it.
            return _leftBorder && _position.x < _leftBorder.position.x + 1.0f
                || _rightBorder && _position.x > _rightBorder.position.x - 1.0f;
        }

        private void Start()
        {
            if (_left)
            {
                // Targets start at the current positions, so the walls stay still until UpdateZone
                // is first called.
                _leftPosition = _left.position;
            }

            if (_right)
            {
                _rightPosition = _right.position;
            }
        }

        private void Update()
        {
            if (_left)
            {
                // Covers half the remaining distance each frame, so the walls' speed depends on
                // the frame rate.
                _left.position = Vector3.Lerp(_left.position, _leftPosition, 0.5f);
            }

            if (_right)
            {
                _right.position = Vector3.Lerp(_right.position, _rightPosition, 0.5f);
            }
        }
    }
}
