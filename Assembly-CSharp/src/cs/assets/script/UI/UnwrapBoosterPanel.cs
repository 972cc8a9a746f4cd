/*
 * Reveals booster awards one by one on a timer. SetupAwards destroys the icons and MouseoverUI
 * components it made last time, copies the award names and resets the timer and index. Update
 * counts the timer down by frame time and, once it drops below zero, places the next award's icon
 * at the matching AwardLocations slot, gives the slot a MouseoverUI redirected to the icon's
 * Mouseover, then restarts the timer. Each award index needs a matching AwardLocations entry.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleVo.Simulation;

public class UnwrapBoosterPanel : WindowWithOverlay
{
    public Transform[] AwardLocations;
    public float TimeBetweenAwards;

    /// <summary>
    /// A copy of the caller's array, so later changes to that array do not change what is revealed.
    /// </summary>
    private string[] _awards;
    private float _timer;
    private int _currentAward;
    private List<GameObject> _createdObjects;
    private List<MouseoverUI> _createdMouseovers;

    public void SetupAwards(string[] awards)
    {
        // Clean up previous awards
        if (_createdObjects != null)
        {
            foreach (GameObject createdObject in _createdObjects)
            {
                Destroy(createdObject);
            }
        }
        _createdObjects = new List<GameObject>();

        if (_createdMouseovers != null)
        {
            foreach (MouseoverUI createdMouseover in _createdMouseovers)
            {
                // Only MouseoverUI components this panel added are destroyed; ones already present
                // on a slot are kept and reused.
                Destroy(createdMouseover);
            }
        }
        _createdMouseovers = new List<MouseoverUI>();

        _awards = new string[awards.Length];
        for (int i = 0; i < _awards.Length; i++)
        {
            _awards[i] = awards[i];
        }
        
        // The first award appears only after one full TimeBetweenAwards has passed.
        _timer = TimeBetweenAwards;

        _currentAward = 0;
    }

    public void OnDoneButtonClicked()
    {
        Globals.WindowMgr.HideSubWindow("UnwrapBooster");
    }

    public override void Update()
    {
        if (_awards == null)
        {
            return;
        }

        // The timer must drop below zero, so with TimeBetweenAwards 0.5 the next award appears on
        // the first frame after at least 0.5 seconds have elapsed.
        if (_timer >= 0.0f)
        {
            _timer -= Time.deltaTime;
            return;
        }

        if (_currentAward < _awards.Length)
        {
            Assert.Test(Globals.ConnectionMgr.LibraryConfig != null);
            WODesc woDesc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(_awards[_currentAward], -1);
            // If the description or icon is missing, the slot stays empty but the timer and index
            // still advance.
            if (woDesc != null)
            {
                WOPrefabContainer woPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
                GameObject go = woPrefabContainer.GetWOIconGameObject(woDesc, WOPrefabIconStyle.Normal);
                if (go != null)
                {
                    _createdObjects.Add(go);
                    go.transform.parent = AwardLocations[_currentAward].parent;
                    // Same x and y as the slot, with z reduced by 1.
                    go.transform.localPosition = new Vector3(AwardLocations[_currentAward].localPosition.x, AwardLocations[_currentAward].localPosition.y, AwardLocations[_currentAward].localPosition.z-1);
                    MouseoverUI mouseover = AwardLocations[_currentAward].gameObject.GetComponent<MouseoverUI>();
                    if(mouseover == null)
                    {
                        mouseover = AwardLocations[_currentAward].gameObject.AddComponent<MouseoverUI>();
                        _createdMouseovers.Add(mouseover);
                    }
                    mouseover.SetMouseoverRedirect(go.GetComponent<Mouseover>());
                }
            }
            _timer = TimeBetweenAwards;
            _currentAward++;
        }
    }
}
