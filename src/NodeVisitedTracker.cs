/*
 * Keeps the names of completed dialogue nodes and exposes them to Yarn scripts through a
 * one-argument visited function.
 */
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class NodeVisitedTracker : MonoBehaviour 
{
    HashSet<string> _visitedNodes = new HashSet<string>();

    [SerializeField]
    DialogueRunner dialogueRunner;

    void Start()
    {
        dialogueRunner.RegisterFunction("visited", 1, (parameters) => {
            var nodeName = parameters[0];

            return _visitedNodes.Contains(nodeName.AsString);
        });
    }

    public void NodeComplete(string nodeName) 
    {
        // Repeated names are ignored by the set, and lookups are case-sensitive.
        _visitedNodes.Add(nodeName);
    }
}
