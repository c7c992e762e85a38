using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Helix Tools/Object Manager")]
public class ObjectManager : MonoBehaviour
{
#region static-fields
    public static ObjectManager       s_instance = null;
    /// <summary>
    /// When set, Create always instantiates and Disable always destroys, with no pooling.
    /// </summary>
    public static bool                s_disableRecycler;
#endregion


#region fields
    /// <summary>
    /// Per-frame budget, checked only between entries, so one entry's whole count is created in a
    /// single frame.
    /// </summary>
    public    int                      m_preallocateMaxPerFrame;
    public    PreallocateEntry[]       m_preallocateList;

    protected int                      m_preallocateCursor;
    protected int                      m_preallocatedThisFrame;
    protected List<GameObject>         m_preallocatedInstances;
    protected bool                     m_preallocateDone;

    protected Dictionary<GameObject, ObjectPool> m_pool;
#endregion


#region functions
    void Awake()
    {
        // Cache instance
        if (s_instance == null)
        {
            // The first manager wins. Later ones keep their own pools, but static calls go through
            // this one.
            s_instance = this;
        }

        // Init the structures
        m_pool = new Dictionary<GameObject, ObjectPool>();

        // Create a place to put our pre-allocated instances
        m_preallocatedInstances = new List<GameObject>();
        if (m_preallocateList == null)
            m_preallocateList = new PreallocateEntry[0];
    }


    void Update()
    {
        // The budget resets each frame until preallocation is finished.
        if (m_preallocateDone == false)
        {
            // Reset the count so we don't instantiate everything all at once
            m_preallocatedThisFrame = 0; 

            // Are we all out of prefabs to pre-allocate
            if (m_preallocateCursor >= m_preallocateList.Length)
            {
                // We are all done, disable them all
                for (int i=0; i<m_preallocatedInstances.Count; i++)
                {
                    // Create linked these clones into their active lists. Disable moves each one
                    // to its inactive list and lowers activeCount.
                    ManagedObject moi = m_preallocatedInstances[i].GetComponent<ManagedObject>();

                    // Mark it as active so the
                    // disable routine disables it
                    moi.isActive = true;

                    // Disable it
                    Disable(moi);
                }

                // Done with the instances list
                m_preallocatedInstances.Clear();

                // All done
                m_preallocateDone = true;

                // Finally, move our preallocated objectpools 
                // into the correct significance
                for (int i=0; i<m_preallocateList.Length; i++)
                {
                    // Only prefabs that produced at least one clone have a pool. Entries with
                    // count 0 are skipped.
                    if (m_pool.ContainsKey( m_preallocateList[i].prefab ) == true)
                    {
                        m_pool[ m_preallocateList[i].prefab ].important = m_preallocateList[i].important;
                    }
                }
                return;
            }

            // If we still have space to preallocate, and some
            // prefabs to preallocate, create a new instance
            while (m_preallocatedThisFrame < m_preallocateMaxPerFrame)
            {
                PreallocateEntry entry = m_preallocateList[ m_preallocateCursor++ ];

                // Instantiate these prefabs
                for (int i=0; i<entry.count; i++)
                {
                    // Create the prefab
                    GameObject newObject = Create( entry.prefab,
                                                   transform.position,
                                                   Quaternion.identity );

                    // Add a managedObject to it, and disable it
                    ManagedObject mo = newObject.AddComponent<ManagedObject>();
                    mo.isActive = false;

                    if (newObject != null)
                    {
                        // Add it to our list
                        m_preallocatedInstances.Add(newObject);

                        // Increment our count
                        m_preallocatedThisFrame++;
                    }
                }
                Debug.Log("ObjectManager pre-allocated "+entry.count+" of "+entry.prefab.name);

                // Have we preallocated all of our prefabs?
                if (m_preallocateCursor >= m_preallocateList.Length)
                {
                    break;
                }
            }
        } 
    }


    /// <summary>
    /// Toggles every Behaviour, Renderer and ParticleEmitter in the hierarchy rather than the
    /// GameObject itself. Toggling enabled also fires OnEnable/OnDisable on those Behaviours.
    /// Particles are cleared both ways.
    /// </summary>
    protected void Activate(GameObject gameObject, bool tf)
    {
        // Behaviours
        Behaviour[] behaviours = gameObject.GetComponentsInChildren<Behaviour>();
        for (int i=0; i<behaviours.Length; i++)
        {
            behaviours[i].enabled = tf;
        }

        // Renderers
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        for (int i=0; i<renderers.Length; i++)
        {
            renderers[i].enabled = tf;
        }

        // ParticleEmitters
        ParticleEmitter[] emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
        for (int i=0; i<emitters.Length; i++)
        {
            emitters[i].ClearParticles();
            emitters[i].enabled = tf;
        }
    }

    
    /// <summary>
    /// Returns the clone's component of the same type as prefab.
    /// </summary>
    public static Component Create(Component prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = Create(prefab.gameObject, position, rotation);
        return go.GetComponent( prefab.GetType() );
    }


    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Create the manager if needed
        GetInstance();

        // If this is true, we're not recycling, just
        // instantiate the object
        if (s_disableRecycler == true)
        {
            // Create the clone
            GameObject clone = Instantiate(prefab, position, rotation) as GameObject;

            // Flag it as active so we don't need to have an extra RPC launch
            ManagedObject mo = clone.AddComponent<ManagedObject>();
            // isActive is true so that Disable(GameObject) reaches the destroy path.
            mo.isActive = true;

            return clone;
        }

        // Create the pool...
        if (s_instance.m_pool.ContainsKey(prefab) == false)
        {
            // Pools are made on first use, keyed by the prefab object.
            ObjectPool op = new ObjectPool();
            op.prefab = prefab;
            s_instance.m_pool.Add(prefab, op);
        }


        // Is this an already-allocated clone ready to reactivate?
        if (s_instance.m_pool[prefab].inactive != null)
        {
            // Pop it off the stack
            ManagedObject mo = s_instance.m_pool[prefab].inactive;
            // Pops the head of the inactive list and pushes it onto the active head. count is
            // unchanged because no clone is created.
            s_instance.m_pool[prefab].inactive = s_instance.m_pool[prefab].inactive.next;

            // Update the first element
            if (s_instance.m_pool[prefab].inactive != null)
            {
                s_instance.m_pool[prefab].inactive.prev = null;
            }

            // Kick it down the stack to active (and special treat the front of the list)
            mo.next = s_instance.m_pool[prefab].active;
            mo.prev = null;

            // Update the head of the list
            if (s_instance.m_pool[prefab].active != null)
            {
                s_instance.m_pool[prefab].active.prev = mo;
            }

            // Finally, move the item to active
            s_instance.m_pool[prefab].active = mo;

            // Update the active count
            s_instance.m_pool[prefab].activeCount++;

            // Set transform info
            s_instance.Activate(mo.gameObject, true);
            // The pool never deactivates the GameObject, so OnEnable is also sent by hand as a
            // reuse signal.
            mo.transform.position     = position;
            mo.transform.rotation     = rotation;
            mo.gameObject.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
            mo.isActive = true;

            return mo.gameObject;
        }
        
        // We don't have any ready to go in the pool, so we need to allocate one...
        // Create the clone
        GameObject newClone = Instantiate(prefab, position, rotation) as GameObject;


        // Update the manager...
        // Prepend the index into the front of the list
        ManagedObject activator = newClone.AddComponent<ManagedObject>();
        // A new clone goes to the head of the active list. count grows only here.
        activator.next = s_instance.m_pool[prefab].active;
        if (s_instance.m_pool[prefab].active != null)
        {
            s_instance.m_pool[prefab].active.prev = activator;
        }
        s_instance.m_pool[prefab].active = activator;

        // Increase the size of the pool
        s_instance.m_pool[prefab].count++;

        // Increase the number of active objects
        s_instance.m_pool[prefab].activeCount++;

        // Update object references
        activator.prefab     = prefab;
        // Set last, after the clone is linked into the active list.
        activator.isActive   = true;

        return newClone;
    }


    /// <summary>
    /// Objects without ManagedObject are destroyed. Managed ones already inactive are ignored, so a
    /// second Disable leaves the lists intact.
    /// </summary>
    public static void Disable(GameObject target)
    {
        ManagedObject mo = target.GetComponent<ManagedObject>();

        if (mo)
        {
            if (mo.isActive == true)
                Disable(mo);
        } else
        {
            Destroy(target);
        }
    }


    public static void Disable(Component target)
    {
        Disable(target.gameObject);
    }


    /// <summary>
    /// target.prefab must key an existing pool, or the dictionary lookup throws. Call it only on
    /// active objects; Disable(GameObject) checks that.
    /// </summary>
    public static void Disable(ManagedObject target)
    {
        GetInstance();

        if (s_disableRecycler == true)
        {
            Destroy(target.gameObject);
            return;
        }

        // Move it away to be safe
        target.transform.position = new Vector3(0.0f, 0.0f, -100.0f);

        // Send the message that it is going into the pool
        target.gameObject.SendMessage("OnDisable", SendMessageOptions.DontRequireReceiver);
       
        // Do list manipulation
        if (target.prev)
        {
            // Unlinks target from the active list, moving the head on when target was first.
            target.prev.next = target.next;
        }
        if (target.next)
        {
            target.next.prev = target.prev;
        }
        if (target == s_instance.m_pool[target.prefab].active)
        {
            s_instance.m_pool[target.prefab].active = target.next;
        }

        // Insert into pool
        target.prev = null;
        // Pushes onto the inactive head. The head pointer itself is updated at the end.
        target.next = s_instance.m_pool[target.prefab].inactive;
        if (s_instance.m_pool[target.prefab].inactive)
        {
            s_instance.m_pool[target.prefab].inactive.prev = target;
        }
        target.isActive = false;

        // Update count
        s_instance.m_pool[target.prefab].activeCount--;

        // Disable
        s_instance.Activate(target.gameObject, false);

        s_instance.m_pool[target.prefab].inactive = target;
    }

    
    // Returns the singlton, and creates one if it doesnt exist
    public static ObjectManager GetInstance()
    {
        // Fast return
        if (s_instance != null)
            return s_instance;

        // Search for the instance
        s_instance = FindObjectOfType(typeof(ObjectManager)) as ObjectManager;
        if (s_instance != null)
            return s_instance;

        // Create the instance
        GameObject go = new GameObject("ObjectManager");
        s_instance = go.AddComponent<ObjectManager>();

        return s_instance;
    }


    /// <summary>
    /// Sums activeCount over pools flagged important. It reads s_instance, not this.
    /// </summary>
    public int GetActiveImportantCount()
    {
        int count = 0;

        foreach (KeyValuePair<GameObject, ObjectPool> iter in s_instance.m_pool)
        {
            if (iter.Value.important == true)
            {
                count += iter.Value.activeCount;
            }
        }

        return count;
    }


    // Returns true if the object manager is ready for
    // use (ie all pre-allocations are done)
    public static bool IsReady()
    {
        // Needs an existing instance. Unlike GetInstance, it does not create one.
        return s_instance.m_preallocateDone;
    }
#endregion
}
