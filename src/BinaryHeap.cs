using System.Collections.Generic;

/// <summary>
/// Array-backed max-heap: the root is the item the comparer ranks highest. The array grows past
/// its initial capacity when needed.
/// </summary>
public class BinaryHeap<T>
{
    private T[] items;
    private int count;
    private readonly IComparer<T> comparer;

    public BinaryHeap(int capacity, IComparer<T> comparer)
    {
        items = new T[capacity > 0 ? capacity : 16];
        count = 0;
        this.comparer = comparer != null ? comparer : Comparer<T>.Default;
    }

    public bool hasNext
    {
        get { return count > 0; }
    }

    public void Add(T item)
    {
        if (count == items.Length)
        {
            System.Array.Resize(ref items, items.Length * 2);
        }
        items[count] = item;
        count++;
        ReheapifyUpFrom(count - 1);
    }

    /// <summary>
    /// The root; throws when the heap is empty.
    /// </summary>
    public T Peek()
    {
        if (count == 0)
        {
            throw new System.InvalidOperationException("BinaryHeap is empty");
        }
        return items[0];
    }

    /// <summary>
    /// Removes and returns the root.
    /// </summary>
    public T Remove()
    {
        T root = Peek();
        count--;
        items[0] = items[count];
        items[count] = default(T);
        if (count > 0)
        {
            ReheapifyDownFrom(0);
        }
        return root;
    }

    /// <summary>
    /// Restores heap order below index after the item there has dropped in rank.
    /// </summary>
    public void ReheapifyDownFrom(int index)
    {
        while (true)
        {
            int left = index * 2 + 1;
            if (left >= count)
            {
                return;
            }
            int best = left;
            int right = left + 1;
            if (right < count && comparer.Compare(items[right], items[left]) > 0)
            {
                best = right;
            }
            if (comparer.Compare(items[best], items[index]) <= 0)
            {
                return;
            }
            Swap(index, best);
            index = best;
        }
    }

    private void ReheapifyUpFrom(int index)
    {
        while (index > 0)
        {
            int parent = (index - 1) / 2;
            if (comparer.Compare(items[index], items[parent]) <= 0)
            {
                return;
            }
            Swap(index, parent);
            index = parent;
        }
    }

    public void Clear()
    {
        System.Array.Clear(items, 0, count);
        count = 0;
    }

    private void Swap(int a, int b)
    {
        T tmp = items[a];
        items[a] = items[b];
        items[b] = tmp;
    }
}
