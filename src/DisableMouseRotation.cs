/*
 * In Awake, destroys every component except the Transform on each direct child tagged
 * "MinimapCamera", leaving a bare object in the hierarchy.
 */
using UnityEngine;

public class DisableMouseRotation : MonoBehaviour
{
    void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "MinimapCamera")
            {
                Component[] components = child.GetComponents<Component>();
                foreach (Component component in components)
                {
                    // Transform is skipped because Unity does not allow it to be removed from a
                    // GameObject.
                    if (component != child.GetComponent<Transform>())
                    {
                        Destroy(component);
                    }
                }
            }
        }
    }
}
