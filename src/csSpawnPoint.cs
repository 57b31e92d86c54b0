/*
 * Draws a small green cube gizmo at this object's position in the editor.
 */
using UnityEngine;

namespace PelnoNor
{
    public class csSpawnPoint : MonoBehaviour
    {

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawCube(transform.position, 0.2f * Vector3.one);
        }

    }

}
