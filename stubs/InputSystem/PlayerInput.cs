// Stand-in for the Input System (UnityEngine.InputSystem.PlayerInput): "Send Messages" behaviour; the host calls Send.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>
        /// Host API: delivers action as the message "On" + action to this object's components
        /// (a parameterless handler such as OnAdvance() is called without the value).
        /// Nothing is sent while this component is disabled or its object inactive.
        /// </summary>
        public void Send(string action, object value)
        {
            if (!isActiveAndEnabled) return;
            gameObject.SendMessage("On" + action, new InputValue(value));
        }
    }
}
