/*
 * Show finds a section by name, destroys the displays already shown, and builds one display per
 * task from the prefab under the container, so each call replaces the previous list. The last
 * TutorialTaskManager to wake becomes the static instance, and CompleteTask passes a finished task
 * to every display it holds. ClearTasks both empties the list and clears the tutorial flag, so
 * showing a quest's task list after a section also makes isActive false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a named list of tasks as TutorialTaskDisplay items under the container. A section belongs
/// to the tutorial itself (isActive while it is shown); a task list is shown for a quest elsewhere.
/// </summary>
public class TutorialTaskManager : MonoBehaviour
{
    [Serializable]
    public class Task
    {
        public TutorialTask task;
        public Sprite controls;
    }

    [Serializable]
    public class Section
    {
        public string name;
        public List<Task> tasks = new List<Task>();
    }

    public List<Section> sections = new List<Section>();
    public List<Section> tasks = new List<Section>();
    public GameObject displayPrefab;
    public Transform container;

    /// <summary>
    /// The last manager to run Awake; CompleteTask and isActive read only this one and do nothing
    /// or give false while it is null.
    /// </summary>
    private static TutorialTaskManager instance;
    private readonly List<TutorialTaskDisplay> displays = new List<TutorialTaskDisplay>();
    private bool inTutorial;

    public static bool isActive => instance != null && instance.inTutorial;

    void Awake()
    {
        instance = this;
    }

    public void SetTutorialSection(string name)
    {
        if (Show(sections, name))
        {
            inTutorial = true;
        }
    }

    public void SetTutorialTask(string name)
    {
        Show(tasks, name);
    }

    public void ClearTasks()
    {
        foreach (TutorialTaskDisplay display in displays)
        {
            Destroy(display.gameObject);
        }
        displays.Clear();
        inTutorial = false;
    }

    public static void CompleteTask(TutorialTask task)
    {
        if (instance == null)
        {
            return;
        }

        foreach (TutorialTaskDisplay display in instance.displays)
        {
            display.Complete(task);
        }
    }

    private bool Show(List<Section> list, string name)
    {
        Section section = list.Find(s => s.name == name);
        if (section == null)
        {
            Debug.LogError("No tutorial tasks named " + name);
            // An unknown name leaves the shown list and the tutorial flag as they were.
            return false;
        }

        ClearTasks();
        foreach (Task task in section.tasks)
        {
            GameObject item = Instantiate(displayPrefab, container);
            TutorialTaskDisplay display = item.GetComponent<TutorialTaskDisplay>();
            display.SetTask(task.task, task.controls);
            displays.Add(display);
        }
        return true;
    }
}
