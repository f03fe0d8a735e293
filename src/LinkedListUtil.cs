/*
 * Extension that removes every node matching a predicate in one pass and returns how many were
 * removed.
 */
using System;
using System.Collections.Generic;

public static class LinkedListUtil
{
    public static int RemoveAll<T>(this LinkedList<T> linkedList, Func<T, bool> predicate)
    {
        int removedCount = 0;
        for (LinkedListNode<T> prev, node = linkedList.First; node != null; node = prev)
        {
            // The successor is read before Remove, because a removed node no longer links to the
            // rest of the list.
            prev = node.Next;

            if (predicate(node.Value))
            {
                linkedList.Remove(node);
                ++removedCount;
            }
        }
        return removedCount;
    }
} 
