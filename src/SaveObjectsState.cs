/*
 * Forwards Load, Save and SetDirty to the SaveObject component of each GameObject in
 * objectsToSave. Entries without a SaveObject are skipped, so the list can hold any GameObjects.
 */
using UnityEngine;

public class SaveObjectsState : MonoBehaviour
{
	public GameObject[] objectsToSave;

    public void Load(SaveDataContext context)
    {
        for (int i = 0; i < objectsToSave.Length; i++)
        {
            GameObject go = objectsToSave[i];
            SaveObject so = go.GetComponent<SaveObject>();
            if (so != null)
            {
                so.Load(context);
            }
        }
    }

    public void SetDirty(bool dirty)
    {
        for (int i = 0; i < objectsToSave.Length; i++)
        {
            GameObject go = objectsToSave[i];
            SaveObject so = go.GetComponent<SaveObject>();
            if (so != null)
            {
                // This sets the flag directly, so each dependent takes the same dirty state as its
                // owner.
                so.dirtyFlag = dirty;
                // Clearing the flag saves each dependent right away through its context-free
                // SaveWithContext.
                if(!dirty)
                {
                    so.SaveWithContext();
                }
            }
        }
    }

    public void Save(SaveDataContext context)
	{
        for (int i = 0; i < objectsToSave.Length; i++)
        {
            GameObject go = objectsToSave[i];
            SaveObject so = go.GetComponent<SaveObject>();
            if (so != null)
            {
                so.Save(context);
            }
        }
    }
}
