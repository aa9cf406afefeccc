/*
 * Wraps objects around the screen edges. A trigger box is sized to the orthographic camera's view,
 * and any collider that leaves it is moved to the opposite edge. Objects that carry
 * IScreenLoopElement are told after the move.
 */
using MyBox;
using UnityEngine;


    public class ScreenLoop : MonoBehaviour
    {
        public Camera Camera;

        [SerializeField, ConditionalField(nameof(_collider))]
        private BoxCollider2D? _collider = null;

        [ContextMenu("Validate")]
        private void OnValidate()
        {
            // Skipped without a collider or camera, or when the object is not in a scene, because
            // then the scene name is empty.
            if (_collider == null || Camera == null || string.IsNullOrEmpty(gameObject.scene.name))
                return;

            _collider.SetBounds(Camera.GetOrthographicBounds());
        }


        void Start()
        {
            _collider.SetBounds(Camera.GetOrthographicBounds());
        }


        void OnTriggerExit2D(Collider2D collider)
        {

                // Requires the leaving collider to have an attached Rigidbody2D.
                collider.attachedRigidbody.position = GetPos(collider.attachedRigidbody.position);


            IScreenLoopElement screenLoopElement = collider.gameObject.GetComponent<IScreenLoopElement>();
            if (screenLoopElement != null)
            {
                screenLoopElement.OnPostTeleport();
            }
                
        }

        /// <summary>
        /// Wraps one axis per call, checking x before y, so a corner exit only wraps x. For
        /// example, with bounds x from -8 to 8, a position at x -8.2 moves to x 8 and keeps its y.
        /// </summary>
        Vector2 GetPos(Vector2 position)
        {
            Vector2 newPosition = position;
            if (position.x < _collider.bounds.min.x)
                newPosition.x = _collider.bounds.max.x;
            else if (position.x > _collider.bounds.max.x)
                newPosition.x = _collider.bounds.min.x;
            else if (position.y < _collider.bounds.min.y)
                newPosition.y = _collider.bounds.max.y;
            else if (position.y > _collider.bounds.max.y)
                newPosition.y = _collider.bounds.min.y;

            return newPosition;
        }
    }
