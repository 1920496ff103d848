/*
 * While the skater is inside this trigger and the linked DeliaZone is valid, sets the Yarn
 * variable named in completetionVar to true. Nothing here sets it back.
 */
using UnityEngine;
using Yarn.Unity;

public class DeliaSpace : MonoBehaviour
{
    private InMemoryVariableStorage vars;
    public DeliaZone deliaZone;
    public string completetionVar;
    // Start is called before the first frame update
    void Start()
    {
        vars = GameObject.Find("DialogueRunner").GetComponent<InMemoryVariableStorage>();
    }

    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.name == "Skater")
        {
            if (deliaZone.valid)
            {
                vars.SetValue(completetionVar, true);
            }
        }
    }
}
