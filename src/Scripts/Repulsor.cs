using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Helix Tools/Repulsor")]
public class Repulsor : MonoBehaviour
{
#region static-fields
    /// <summary>
    /// The defaults give 20×20 cells of 5 units centred on the origin, covering -50..50 on x and z.
    /// Positions outside are clamped into the edge cells. The grid is built once, so later changes
    /// to these sizes don't resize it.
    /// </summary>
    public static float              s_graphCellSize = 5.0f;
    public static int                s_graphCellsX   = 20;
    public static int                s_graphCellsZ   = 20;
    private static List<Repulsor>[,] s_graph;
#endregion


#region fields

    public  float               m_width  = 1.0f;
    public  float               m_height = 1.0f;
    public  Vector3             m_offset;

    protected List<Repulsor>    m_currentGraphCell;
    protected int               m_currentGraphCellX;
    protected int               m_currentGraphCellZ;
#endregion


#region methods
    // Initialize the spatial partitioning 
    void Awake()
    {
        // Initialize the graph
        if (s_graph == null)
        {
            // Built by the first Repulsor to wake and shared by all of them.
            s_graph = new List<Repulsor>[s_graphCellsX, s_graphCellsZ];
            for (int x=0; x<s_graphCellsX; x++)
            {
                for (int z=0; z<s_graphCellsZ; z++)
                {
                    s_graph[x,z] = new List<Repulsor>();
                }
            }
        }
    }


    // Remove from spatial partition
    void OnDisable()
    {
        if (m_currentGraphCell != null)
        {
            // m_currentGraphCell is null afterwards, so the next Update inserts the repulsor
            // again.
            m_currentGraphCell.Remove(this);
            m_currentGraphCell = null;
        }
    }


    void OnDrawGizmosSelected ()
    {
        // Visualize this node
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position + m_offset, new Vector3(m_width,1.0f,m_height));

        // Visualize the spatial partition
        Vector3 gridIndex = new Vector3(m_currentGraphCellX - s_graphCellsX/2,
                                        0,
                                        m_currentGraphCellZ - s_graphCellsZ/2);
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube((gridIndex * s_graphCellSize) + new Vector3(s_graphCellSize*0.5f, 
                                                                        0.0f, 
                                                                        s_graphCellSize*0.5f), 
                            new Vector3(s_graphCellSize,1.0f,s_graphCellSize) );
    }


    // Sums up all of the repulsion vectors from all of the other 
    // repulsors in my grid, and the cardinally adjacnt grids.
    // Note, we may be able to speed this up by only querying
    // half of the adjacent grids (N,S,E,W vs NW,NE,SW,SE). If 
    // A repels B, does B repel A? (asside from normalization 
    // which we could even roll into a scalar)
    public Vector3 AggregateRepulsionVectors()
    {
        // Make the final repulsion vector
        Vector3 repulsionVector = Vector3.zero;

        // Find the centerpoint of the current cell
        Vector3 centerpoint = new Vector3(m_currentGraphCellX - s_graphCellsX/2,
                                          0.0f,
                                          m_currentGraphCellZ - s_graphCellsZ/2);
        // World centre of the current cell. With the defaults, cell (10,10) maps to index (0,0)
        // and a centre of (2.5, 0, 2.5).
        centerpoint = centerpoint * s_graphCellSize + new Vector3(s_graphCellSize*0.5f,
                                                                  0.0f,
                                                                  s_graphCellSize*0.5f);

        // Find the best rationale to pick which two cardinal neighbors to use
        // I'm going to try this with a diagonal first, then just cardinals.
        int distanceToDiagonalX = (int)Mathf.Sign(transform.position.x - centerpoint.x);
        // Sign picks which half of the cell this repulsor is in; Mathf.Sign gives 1 for 0. The
        // loops step by these values, so they visit 4 cells: own cell, two cardinal neighbours and
        // the diagonal between them.
        int distanceToDiagonalZ = (int)Mathf.Sign(transform.position.z - centerpoint.z);

        // Accumulate the repulsions from the neighbors (including the diagonal and self)
        for (int x=0; Mathf.Abs(x)<=1; x+=distanceToDiagonalX)
        {
            for (int z=0; Mathf.Abs(z)<=1; z+=distanceToDiagonalZ)
            {
                // Don't check out of bounds
                if (m_currentGraphCellX+x < 0 ||
                    m_currentGraphCellX+x >= s_graphCellsX ||
                    m_currentGraphCellZ+z < 0 ||
                    m_currentGraphCellZ+z >= s_graphCellsZ)
                {
                    // Skip this check as it's out of bounds
                    continue;
                }

                // Iterate through each of the repulsors in this cell
                for (int i=0; i<s_graph[m_currentGraphCellX+x, m_currentGraphCellZ+z].Count; i++)
                {
                    // Loop through them all, except for ourselves
                    Repulsor r = s_graph[m_currentGraphCellX+x, m_currentGraphCellZ+z][i];
                    if (r != this)
                    {
                        // Each overlapping neighbour adds a unit vector, so the push grows with
                        // the number of overlaps, not their depth.
                        repulsionVector += GetRepulsionVectorFor(r);
                    }
                }
            }
        }
    
        return repulsionVector;
    }

    // Computes the repulsionVector for another repulsor
    public Vector3 GetRepulsionVectorFor(Repulsor other)
    {
        // Quickly measure the vector between
        // this object and the repulsor
        Vector3 distanceVector = (other.transform.position + other.m_offset) - 
                                 (transform.position + m_offset);

        // See if we're close enough to bother repulse
        if (Mathf.Abs(distanceVector.x) < (m_width + other.m_width)*0.5f &&
            Mathf.Abs(distanceVector.z) < (m_height + other.m_height)*0.5f)
        {
            // Return the repulsion vector, which
            // I'm just going to hard-code for now, since there
            // is not magnitude in this vector
            return -distanceVector.normalized;
        }

        // Reached unless the boxes overlap on both x (width) and z (height); e.g. two width-1
        // boxes overlap only when their centres are under 1 apart. The vector's y also tilts the
        // direction. Coincident centres normalize to zero.
        return Vector3.zero;
    }

    
    // Update's the repulsors position in the spatial partition
    public void Update()
    {
        // Compute the index into my cell
        int x = Mathf.Clamp((int)Mathf.Floor(transform.position.x/s_graphCellSize) + s_graphCellsX/2, 
                            0, s_graphCellsX-1);
        // Cell index is floor(pos/5) + 10 with the defaults; x = -3 gives 9, and x = 70 clamps to
        // 19.
        int z = Mathf.Clamp((int)Mathf.Floor(transform.position.z/s_graphCellSize) + s_graphCellsZ/2, 
                            0, s_graphCellsZ-1);

        // Is the repulsor still in the same cell?
        if (m_currentGraphCell != null && x == m_currentGraphCellX && z == m_currentGraphCellZ)
        {
            // List membership changes only when the cell changes.
            return;
        }

        // Remove me from my current cell
        if (m_currentGraphCell != null)
        {
            m_currentGraphCell.Remove(this);
            m_currentGraphCell = null;
        }

        // Insert into new cell
        s_graph[x,z].Add(this);
        // AggregateRepulsionVectors uses these indices from the last Update. They read 0,0 before
        // the first one.
        m_currentGraphCell   = s_graph[x,z];
        m_currentGraphCellX  = x;
        m_currentGraphCellZ  = z;
    }
#endregion
}
