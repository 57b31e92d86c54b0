/*
 * Kills any character that touches this object, through either a solid collision or a trigger
 * overlap. Only an active server acts on a hit, and objects without a csCharacter are ignored.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace PelnoNor
{
    public class csDanger : MonoBehaviour, IDanger
    {
        private void OnCollisionEnter2D(Collision2D _other)
        {
            Hit(_other.gameObject);
        }

        private void OnTriggerEnter2D(Collider2D _other)
        {
            Hit(_other.gameObject);
        }

        private void Hit(GameObject _go)
        {
            if (NetworkServer.active)
            {
                csCharacter character = _go.gameObject.GetComponent<csCharacter>();

                if (character)
                {
                    character.Die();
                }
            }
        }
    }
}
