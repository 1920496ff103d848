/*
 * While the skater stays in this trigger and the linked Delia is at the Market, she talks once.
 * The $deliaRoof Yarn flag is then set, so later stays do nothing.
 */
using UnityEngine;
using Yarn.Unity;

public class DeliaArea : MonoBehaviour
{
    private InMemoryVariableStorage vars;
    public DeliaManager delia;
    // Start is called before the first frame update
    void Start()
    {
        vars = GameObject.Find("DialogueRunner").GetComponent<InMemoryVariableStorage>();
    }

    void OnTriggerStay(Collider other)
    {
        if(other.gameObject.name == "Skater")
        {
            if(delia.location == Location.Market)
            {
                if (!vars.GetValue("$deliaRoof").AsBool)
                {
                    delia.talk();
                }
                vars.SetValue("$deliaRoof", true);
            }
        }
    }
}
