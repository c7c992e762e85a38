/*
 * A prefab and count that ObjectManager creates ahead of time; important flags the pool.
 */
using UnityEngine;

[System.Serializable]
public class PreallocateEntry
{
    public GameObject prefab;
    public int count;
    public bool important;
}
