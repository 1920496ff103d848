using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's sound emitter, as the sound integration's event component is: posts its event on
    /// this object whenever one of the trigger components in its triggerList fires.
    /// </summary>
    public class TriggerSound : AkDragDropTriggerHandler
    {
        public AK.Wwise.Event data = new AK.Wwise.Event();

        protected override AK.Wwise.BaseType WwiseType => data;

        public override void HandleEvent(GameObject in_gameObject) => data.Post(gameObject);
    }
}
