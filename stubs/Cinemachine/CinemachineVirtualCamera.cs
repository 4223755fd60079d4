// Stand-in for Cinemachine (CinemachineVirtualCamera): holds its Follow and LookAt targets; no camera moves.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
    }
}
