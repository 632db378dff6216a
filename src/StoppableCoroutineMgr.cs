/*
 * Keeps coroutine blocks under string names and forwards start, stop, pause and removal to one
 * block by name or to all of them. For an unknown name, lookups return null and the other
 * single-name calls return false. Removal stops and empties a block before dropping its entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoppableCoroutineMgr{
 
    //uses a dictionary
    Dictionary<string, StoppableCoroutineBlock> dictionary = new Dictionary<string, StoppableCoroutineBlock>();

    public StoppableCoroutineMgr()
    {
    }


    /// <summary>
    /// Returns true only if the name existed; the block is stopped and emptied before its entry is
    /// removed.
    /// </summary>
    public bool RemoveGroup(string nameId)
    {
        if (dictionary.ContainsKey(nameId))
        {
            dictionary[nameId].ClearBlock();
            dictionary.Remove(nameId);
            return true;
        }
        return false;
    }

    public void RemoveAllGroups()
    {
        // Keys are copied into a list first because removing entries while enumerating the
        // dictionary itself would throw.
        foreach (var key in new List<string>(dictionary.Keys))
        {
            dictionary[key].ClearBlock();
            dictionary.Remove(key);
        }
    }

    public bool ContainsGroup(string groupName)
    {
        return dictionary.ContainsKey(groupName);
    }
    public StoppableCoroutineBlock GetGroup(string groupName)
    {
        if (dictionary.ContainsKey(groupName))
        {
            return dictionary[groupName];
        }
        return null;
    }
    /// <summary>
    /// An existing name is overwritten without stopping or clearing the old block, and the result
    /// is true in both cases.
    /// </summary>
    public bool AddGroup(string nameId, StoppableCoroutineBlock item)
    {
        if (dictionary.ContainsKey(nameId))
        {
            dictionary[nameId] = item;
        }
        else
        {
			dictionary.Add(nameId, item);
        }
        return true;
    }
	public bool StartGroup(string groupName)
    {
        if (dictionary.ContainsKey(groupName))
        {
			dictionary[groupName].Start();
            return true;
        }
        return false;
    }
    public bool StopGroup(string groupName)
    {
		if (dictionary.ContainsKey(groupName))
        {
			dictionary[groupName].Stop();
            return true;
        }
        return false;
    }
    public void PauseAll(bool yes)
    {
		foreach (var key in dictionary.Keys)
        {
			dictionary[key].Pause(yes);
        }
    }
	public bool PauseGroup(string groupName, bool yes)
    {
		if (dictionary.ContainsKey(groupName))
        {
			dictionary[groupName].Pause(yes);
            return true;
        }
        return false;
    }
    public void StopAll()
    {
		foreach (var key in dictionary.Keys)
        {
			dictionary[key].Stop();
        }
    }
    public void StartAll()
    {
		foreach (var key in dictionary.Keys)
        {
			dictionary[key].Start();
        }
    }
}
