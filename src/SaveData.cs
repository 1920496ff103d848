/*
 * Saves game progress to a text file under the persistent data path and restores it when the scene
 * starts. Write and Read must agree line by line: the respawn point's parent name, the collectable
 * count, each remaining collectable name, then whatever the Yarn variable storage writes. Save and
 * Load handle opening and closing the file, and they log exceptions instead of rethrowing them.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveData : MonoBehaviour, ISaveData
{
    private const string saveFile = "SaveData.txt";
    private static string savePath => Path.Combine(Application.persistentDataPath, saveFile);
    public PlayerController player;
    public Transform respawnPoints;
    public GameObject collectables;
    public Yarn.Unity.InMemoryVariableStorage yarnVariables;

    void Start()
    {
        // A new game deletes the file first, so the Load that follows finds nothing and the scene
        // keeps its authored state.
        if (NewGame.newGame)
        {
            Delete();
        }
        Load();
    }
    
    public void Load()
    {
        if (File.Exists(savePath))
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(savePath);
                Read(reader);
                Debug.Log("Save data loaded successfully");
            }
            catch (Exception e)
            {
                Debug.LogError("Error loading save data");
                Debug.LogException(e);
            }
            finally
            {
                reader?.Close();
            }
        }
    }

    public void Save()
    {
        StreamWriter writer = null;

        try
        {
            // Opening the writer replaces any existing file, and closing it in finally flushes the
            // written lines.
            writer = new StreamWriter(savePath);
            Write(writer);
            Debug.Log("Game saved successfully");
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving data");
            Debug.LogException(e);
        }
        finally
        {
            writer?.Close();
        }
    }

    public void Read(StreamReader reader)
    {
        string respawnPointName = reader.ReadLine();
        // The saved name is looked up as a child of respawnPoints. This step is outside the try
        // below, so a failure here reaches Load's catch and the Yarn variables are not read.
        player.respawnPoint = respawnPoints.Find(respawnPointName).GetComponent<SetRespawnTrigger>().respawnPoint;
        player.GetComponent<PlayerControllerSaveRestore>().Respawn();
        try
        {
            int collectableArraySize = int.Parse(reader.ReadLine());
            if (collectableArraySize == 0)
            {
                for (int i = collectables.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(collectables.transform.GetChild(i).gameObject);
                }
            }

            int childIndex = 0;
            // The saved names are assumed to follow the scene's child order. Children skipped
            // while searching for the next saved name, or left after the last one, were collected
            // and are destroyed.
            for (int i = 0; i < collectableArraySize; i++)
            {
                string collectableName = reader.ReadLine();
                // Destroy takes effect at the end of the frame, so child indices and childCount
                // stay fixed during these loops. Example: with children A, B, C, D and saved names
                // B, D, A is destroyed while seeking B and C while seeking D.
                while (collectables.transform.GetChild(childIndex).name != collectableName)
                {
                    Destroy(collectables.transform.GetChild(childIndex).gameObject);
                    childIndex++;
                }

                childIndex++;
            }
            for (; childIndex < collectables.transform.childCount; childIndex++)
            {
                Destroy(collectables.transform.GetChild(childIndex).gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            // Runs even when collectable parsing threw, so dialogue variables are still read from
            // the reader's current position.
            yarnVariables.Read(reader);
        }
    }

    public void Write(StreamWriter writer)
    {
        // Read resolves this name under respawnPoints and takes its SetRespawnTrigger point.
        writer.WriteLine(player.respawnPoint.parent.name);
        writer.WriteLine(collectables.transform.childCount);
        for (int i = 0; i < collectables.transform.childCount; i++)
        {
            writer.WriteLine(collectables.transform.GetChild(i).name);
        }
        yarnVariables.Write(writer);
    }

    public void Delete()
    {
        File.Delete(savePath);
        Debug.Log("Deleted Save Data");
    }
}
