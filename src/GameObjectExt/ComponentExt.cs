using UnityEngine;

namespace GameObjectExt
{
    public static class ComponentExt
    {
        /// <summary>
        /// The first T on the component's own object or on any parent up the transform chain, or
        /// null. T may be an interface (IDamageable, IInteractable).
        /// </summary>
        public static T GetComponentInAncestors<T>(this Component component)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }
}
