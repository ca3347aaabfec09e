using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vantage-point tree for radius queries. Each node keeps one item as vantage point; the items
/// nearer to it than the median distance go to the inner subtree, the rest to the outer one.
/// Search returns indexes into the list given to Create.
/// </summary>
public class VpTree<T>
{
    private struct Node
    {
        public int index;
        public float threshold;
        public int inner;
        public int outer;
    }

    private readonly IDistance<T> distance;
    private readonly List<Node> nodes = new List<Node>();
    private T[] items;
    private int[] order;
    private float[] distances;
    private int root = -1;

    public bool initialized { get; private set; }

    public VpTree(IDistance<T> distance)
    {
        this.distance = distance;
    }

    public void Create(List<T> newItems)
    {
        Clear();
        items = newItems.ToArray();
        order = new int[items.Length];
        distances = new float[items.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }
        root = Build(0, items.Length);
        initialized = true;
    }

    public void Clear()
    {
        nodes.Clear();
        items = null;
        order = null;
        distances = null;
        root = -1;
        initialized = false;
    }

    /// <summary>
    /// Appends to results the index of every item within radius of center.
    /// </summary>
    public void Search(Vector3 center, float radius, List<int> results)
    {
        if (!initialized)
        {
            return;
        }
        Search(root, center, radius, results);
    }

    private int Build(int lo, int hi)
    {
        if (lo >= hi)
        {
            return -1;
        }

        Node node;
        node.index = order[lo];
        node.threshold = 0f;
        node.inner = -1;
        node.outer = -1;
        int nodeIndex = nodes.Count;
        nodes.Add(node);

        if (hi - lo > 1)
        {
            T vantage = items[node.index];
            for (int i = lo + 1; i < hi; i++)
            {
                distances[i] = distance.Distance(vantage, items[order[i]]);
            }
            Array.Sort(distances, order, lo + 1, hi - lo - 1);

            // Items before the median are no farther than the threshold, those from it on no nearer.
            int median = (lo + 1 + hi) / 2;
            node.threshold = distances[median];
            node.inner = Build(lo + 1, median);
            node.outer = Build(median, hi);
            nodes[nodeIndex] = node;
        }
        return nodeIndex;
    }

    private void Search(int nodeIndex, Vector3 center, float radius, List<int> results)
    {
        if (nodeIndex < 0)
        {
            return;
        }

        Node node = nodes[nodeIndex];
        float d = distance.Distance(items[node.index], center);
        if (d <= radius)
        {
            results.Add(node.index);
        }

        // By the triangle inequality a match lies between d - radius and d + radius from the vantage point.
        if (d - radius <= node.threshold)
        {
            Search(node.inner, center, radius, results);
        }
        if (d + radius >= node.threshold)
        {
            Search(node.outer, center, radius, results);
        }
    }
}
