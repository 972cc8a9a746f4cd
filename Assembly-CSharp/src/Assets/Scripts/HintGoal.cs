/*
 * Base for tutorial goals: each subclass supplies a Key, display text and a completion test, and
 * Process returns that test's result unchanged.
 */
using LanleVo.Simulation;

public abstract class HintGoal
{
    public abstract string Key { get; }

    public abstract string DisplayText(GameInstance gameInstance, GameUI gameUI);

    protected abstract bool CheckComplete(GameInstance gameInstance, GameUI gameUI);

    public HintGoal(HintDescMgr hintDescMgr)
    {
        // Key is read here in the base constructor, before any subclass constructor body runs, so
        // an override must not depend on subclass fields; a goal with no matching description
        // starts inactive.
        HintGoalDesc = hintDescMgr.GetHintGoalDesc(Key);
        if (HintGoalDesc != null)
        {
            IsActive = true;
        }
    }

    public HintGoalDesc HintGoalDesc
    {
        get;
        private set;
    }

    public bool IsActive { get; protected set; }

    public void SetActive(bool onoff)
    {
        IsActive = onoff;
    }

    public virtual void OnShow()
    {

    }

    // Return true if we complete the goal
    public bool Process(GameInstance gameInstance, GameUI gameUI)
    {
        // Check if complete
        bool goalAchieved = CheckComplete(gameInstance, gameUI);
        return goalAchieved;
    }
}
