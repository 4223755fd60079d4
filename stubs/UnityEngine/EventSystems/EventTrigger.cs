// Stand-in for UnityEngine.EventSystems (EventTrigger): only imported with `using static`; no member is used.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
