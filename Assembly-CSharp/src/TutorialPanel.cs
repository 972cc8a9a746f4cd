/*
 * Swaps the panel's label and spinner while it is active: Start remembers the original name and
 * spinner position, Activate and Launched write status text and place the spinner 10 units right
 * of that text's width, and Deactivate hides the spinner and restores the name.
 */
using JetBrains.Annotations;
using UnityEngine;

public class TutorialPanel : PrincePanel
{
    [UsedImplicitly] public PackedSprite Spinner;
    [UsedImplicitly] public SpriteText Name;

    private string _cachedName;
    private Vector3 _spinnerBase;

    public TutorialPanel()
    {
        PanelType = PrincePanelType.TUTORIAL;
    }

    [UsedImplicitly]
    private void Start()
    {
        _cachedName = Name.Text;
        // This base position is reused as the anchor each time, so repeated activations do not
        // drift the spinner.
        _spinnerBase = Spinner.transform.position;
    }

    public override void Activate()
    {
        base.Activate();
        Spinner.Hide(false);
        Name.Text = "Starting Tutorial...";
        Spinner.transform.position = _spinnerBase + new Vector3( Name.GetScreenWidth(Name.Text) + 10.0f, 0.0f, 0.0f );
        Spinner.Hide(false);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        Spinner.Hide(true);
        Name.Text = _cachedName;
    }

    public override void Launched()
    {
        base.Launched();
        Name.Text = "Updating...";
        Spinner.transform.position = _spinnerBase + new Vector3(Name.GetScreenWidth(Name.Text) + 10.0f, 0.0f, 0.0f);
        Spinner.Hide(false);
    }
}
