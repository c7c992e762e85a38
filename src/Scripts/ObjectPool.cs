using UnityEngine;

/// <summary>
/// Per-prefab pool: two doubly linked lists threaded through ManagedObject next/prev. count covers
/// clones in both lists.
/// </summary>
public class ObjectPool
{
    public GameObject   prefab;

    public ManagedObject      active;           // Points to the head of the active list
    public ManagedObject      inactive;         // Points to the head of the inactive list

    public int          count;          // Current number of instances
    public int          activeCount;    // Number currently active
    public bool         important;      // Treated with significance
}
