/// <summary>
/// Describes one trick animation: its timing window, whether it can cause a wipe-out, and what
/// happens when it starts. On start it gives tutorial credit, casts the pending spell for Tada, and
/// adds the trick to the player's combo.
/// </summary>
public class TrickAnimationInfo
{
    public Trick trick;
    public float time;

    public float startTime;
    public float endTime;
    private bool dangerous;

    /// <summary>
    /// time is set from outside. A dangerous trick becomes able to cause a wipe-out once time
    /// reaches startTime, and stays so, since endTime is not checked here.
    /// </summary>
    public bool canCauseWipeOut => dangerous && time >= startTime;

    public TrickAnimationInfo(Trick trick, float startTime, float endTime, bool dangerous)
    {
        this.trick = trick;
        this.startTime = startTime;
        this.endTime = endTime;
        this.dangerous = dangerous;
    }

    public void OnStart(PlayerController player)
    {
        CompleteTutorialTask();
        if (trick == Trick.Tada)
        {
            player.spells.CastSpellFromAnimation();
        }
        player.combo.Push(trick);
    }

    public void OnFinish(PlayerController player)
    {
    }

    private void CompleteTutorialTask()
    {
        switch (trick)
        {
            case Trick.Kickflip:
                TutorialTaskManager.CompleteTask(TutorialTask.Kickflip);
                break;
            case Trick.Backflip:
                TutorialTaskManager.CompleteTask(TutorialTask.Backflip);
                break;
            case Trick.PopShuvit:
                TutorialTaskManager.CompleteTask(TutorialTask.PopShuvit);
                break;
            case Trick.Tada:
                TutorialTaskManager.CompleteTask(TutorialTask.Tada);
                break;
        }
    }
}
