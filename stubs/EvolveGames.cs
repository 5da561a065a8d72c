// Stand-in for EvolveGames' PlayerController asset (EvolveGames): the player. While enabled it
// walks the player by the "Horizontal" / "Vertical" axes through its CharacterController and turns
// by the mouse axes; Camera is the player's camera (a child object). Written from how this
// project's scripts use it; not the asset's code.
using UnityEngine;

namespace EvolveGames
{
    [RequireComponent(typeof(CharacterController))]
    public class PlayerController : MonoBehaviour
    {
        public float WalkingSpeed = 3f;
        public float RunSpeed = 6f;
        public float LookSpeed = 2f;
        public float LookXLimit = 80f;
        public Transform Camera;
        CharacterController characterController;
        float rotationX;

        void Start()
        {
            characterController = GetComponent<CharacterController>();
            if (Camera == null)
            {
                var cam = GetComponentInChildren<UnityEngine.Camera>(true);
                if (cam != null) Camera = cam.transform;
            }
        }

        void Update()
        {
            float speed = Input.GetKey(KeyCode.LeftShift) ? RunSpeed : WalkingSpeed;
            Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
            characterController.Move(move * speed * Time.deltaTime);
            rotationX = Mathf.Clamp(rotationX - Input.GetAxis("Mouse Y") * LookSpeed, -LookXLimit, LookXLimit);
            if (Camera != null) Camera.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * LookSpeed, 0);
        }
    }
}
