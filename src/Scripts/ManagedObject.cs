/*
 * Links an instance into its prefab's active or inactive pool list; isActive tells which list
 * holds it.
 */
using UnityEngine;

[AddComponentMenu("Helix Tools/Managed Object")]
public class ManagedObject : MonoBehaviour
{
#region fields
    public         GameObject           prefab;

    public         ManagedObject        next;
    public         ManagedObject        prev;

    public         bool                 isActive = false;
#endregion
}
