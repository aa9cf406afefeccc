/*
 * Pairs portals. A rigidbody that enters one portal is moved to its Target's position, and the
 * target remembers it so the target does not send it straight back. The body is forgotten when it
 * leaves the target's trigger, and it can then use that portal again.
 */
using System.Collections.Generic;
using UnityEngine;


    public class PortalTeleporter : MonoBehaviour
    {
        public PortalTeleporter Target;
        /// <summary>
        /// Bodies the paired portal just placed here; this portal ignores them when they enter.
        /// </summary>
        private readonly   HashSet<Rigidbody2D> _teleportedRigidbodies = new HashSet<Rigidbody2D>();

        void OnTriggerEnter2D(Collider2D collision) {

          Rigidbody2D collidedRigidbody = collision.gameObject.GetComponent<Rigidbody2D>();
          if (collidedRigidbody != null 
              && !WasJustTeleported(collidedRigidbody)) {        
            Target.TelportHere(collidedRigidbody);
          }
        }

        public void TelportHere(Rigidbody2D rigidbody) {
          // Recorded so that this portal's entry check skips the body when it appears inside the
          // trigger.
          _teleportedRigidbodies.Add(rigidbody);        
          rigidbody.position = transform.position;
        }

        private void OnTriggerExit2D(Collider2D collision) {
          Rigidbody2D collidedRigidbody = collision.gameObject.GetComponent<Rigidbody2D>();

          if (collidedRigidbody != null) {
            RemoveFromTeleportedList(collidedRigidbody);

          }
        }

        private   bool WasJustTeleported(Rigidbody2D rigidbody) {
          return _teleportedRigidbodies.Contains(rigidbody);
        }

        private   bool RemoveFromTeleportedList(Rigidbody2D rigidbody) {
          return _teleportedRigidbodies.Remove(rigidbody);
        }

    }
