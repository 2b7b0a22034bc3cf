/*
 * Manages one vote container: its metadata, the data for each vote, a row of icons built by
 * AddIcon and a horizontal strip of open VoteViewer panels. ShowVoteViewer and UnshowVoteViewer
 * change voteViewers, and CalculateNewPosition then points every panel's
 * FlexibleAnimationController at its slot from GetNewPosX. Closed panels wait in voteToDestroy
 * until their closing animation calls DestroyViewer. Deletion is routed through the collector
 * rather than done here.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class VoteViewerManager : MonoBehaviour
{
    [Header("Data")]
    public int id;
    public List<Subject> subjects;

    public Vector2 position;
    public string title;

    /// <summary>
    /// Filled by VoteViewerCollector with one entry per vote, matched to icons and panels by id.
    /// </summary>
    public List<VoteViewerData<Vote>> voteViewerDatas = new List<VoteViewerData<Vote>>();
    public bool isMoving = false;
    public List<VoteViewer> voteViewers = new List<VoteViewer>();
    /// <summary>
    /// Panels already taken out of voteViewers but still playing their closing animation, oldest
    /// first.
    /// </summary>
    public List<VoteViewer> voteToDestroy = new List<VoteViewer>();

    private VoteViewerCollector voteViewerCollector;

    [Header("VoteViewer")]
    public GameObject prefabVoteViewer;
    public Transform voteViewerParent;
    public float margin;
    public VoteViewerMovement voteViewerMovement;
    public Button deleteVoteViewer;

    [Header("Title")]
    public TextMeshProUGUI textTitle;

    [Header("Icon")]
    public GameObject prefabIconVoteViewer;
    public Transform iconParent;
    private List<IconVoteViewer> iconVoteViewers = new List<IconVoteViewer>();

    public void InitializeManager(int a_id, List<Subject> a_subjects, Vector2 a_position, string a_title)
    {
        id = a_id;

        subjects = a_subjects;

        // Uses the world position with z fixed at 1, not the anchored position that later move
        // messages set.
        transform.position = new Vector3(a_position.x, a_position.y, 1);

        title = a_title;

        SetTitle();
    }

    public void SetTitle()
    {
        textTitle.text = title;
    }

    public void SetVoteViewerCollector(VoteViewerCollector a_voteViewerCollector)
    {
        voteViewerCollector = a_voteViewerCollector;
    }

    public void SetInteractBtnDel(bool interact)
    {
        deleteVoteViewer.interactable = interact;
    }

    public void AddIcon(int id, VoteModelType type)
    {
        GameObject icon = Instantiate(prefabIconVoteViewer, iconParent);
        IconVoteViewer iconVoteViewer = icon.GetComponent<IconVoteViewer>();
        iconVoteViewer.id = id;
        iconVoteViewer.voteViewerManager = this;
        iconVoteViewer.SetImageIcon(type);
        iconVoteViewers.Add(iconVoteViewer);
        // Moves the new icon to the index equal to the number of icons added before it, so icons
        // stay in insertion order ahead of any other children of iconParent. With an existing
        // child X, adding icon A gives [A, X], and adding B then gives [A, B, X].
        icon.transform.SetSiblingIndex(iconVoteViewers.Count-1);
    }

    /// <summary>
    /// An id with no data does nothing; otherwise a new panel is appended to voteViewers and the
    /// strip is laid out again.
    /// </summary>
    public void ShowVoteViewer(int id)
    {
        var voteViewerData = voteViewerDatas.Find(x => x.id == id);

        if(voteViewerData != null)
        {
            GameObject copy = Instantiate(prefabVoteViewer, voteViewerParent);

            voteViewers.Add(copy.GetComponent<VoteViewer>());

            copy.GetComponent<VoteViewer>().Initialize(id, subjects, voteViewerData.results, voteViewerData.participants, voteViewerData.modelTypeSelected);

            // Sets the parent width from the panel count plus one, e.g. two panels give 5.8 * 3 -
            // 1 = 16.4; the height is kept.
            voteViewerParent.GetComponent<RectTransform>().sizeDelta = new Vector2(5.8f * (voteViewers.Count+1) - 1, voteViewerParent.GetComponent<RectTransform>().sizeDelta.y);

            FlexibleAnimationController controller = copy.GetComponent<FlexibleAnimationController>();

            controller.SetStartPosX(GetNewPosX(voteViewers.Count-1, copy.GetComponent<RectTransform>().rect.width));

            // Passing false keeps the newest panel's start height and alpha as its controller had
            // them, and forces only the other panels to start at y 0 and alpha 1.
            CalculateNewPosition(false);
        }
    }

    /// <summary>
    /// The panel leaves voteViewers before the layout is recalculated so the others close the gap;
    /// it is then animated on its own and queued for destruction.
    /// </summary>
    public void UnshowVoteViewer(int id)
    {
        var voteViewer = voteViewers.Find(x => x.id == id);

        if(voteViewer != null)
        {
            voteViewers.Remove(voteViewer);

            voteToDestroy.Add(voteViewer);

            voteViewerParent.GetComponent<RectTransform>().sizeDelta = new Vector2(5.8f*(voteViewers.Count+1) - 1, voteViewerParent.GetComponent<RectTransform>().sizeDelta.y);

            CalculateNewPosition(true);

            FlexibleAnimationController controller = voteViewer.GetComponent<FlexibleAnimationController>();

            // The closing animation starts from the panel's current x and its own height, with
            // DestroyViewer passed as the callback.
            controller.SetStartPosX(voteViewer.GetComponent<RectTransform>().anchoredPosition.x);

            controller.SetStartPosY(voteViewer.GetComponent<RectTransform>().rect.height);

            controller.SetEndPosY(0);

            controller.SetStartAlpha(0);
            controller.SetEndAlpha(1);

            controller.SetAnimationState(false, DestroyViewer);

        }
    }

    /// <summary>
    /// Destroys and dequeues the oldest queued panel, one per call, whatever string it receives; an
    /// empty queue does nothing.
    /// </summary>
    private void DestroyViewer(string data)
    {
        if (voteToDestroy.Count > 0)
        {
            Destroy(voteToDestroy[0].gameObject);
            voteToDestroy.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Every panel restarts at progress 0 with reversing on and moves from its current x toward its
    /// slot for the current count. When adding, the last panel (the one just shown) keeps its own
    /// start y and alpha; when removing, every panel starts at y 0 and alpha 1.
    /// </summary>
    public void CalculateNewPosition(bool isRemoving)
    {
        int index = 0;
        foreach (var voteViewer in voteViewers)
        {
            var controller = voteViewer.GetComponent<FlexibleAnimationController>();

            var rectTransform = voteViewer.GetComponent<RectTransform>();
            
            controller.SetProgress(0);

            controller.SetReversing(true);

            controller.SetStartPosX(rectTransform.anchoredPosition.x);

            controller.SetEndPosX(GetNewPosX(index, rectTransform.rect.width));

            if(index < voteViewers.Count - 1 || isRemoving)
            {
                controller.SetStartPosY(0);
                controller.SetStartAlpha(1);
            }

            controller.SetAnimationState(true);

            index++;
        }
    }

    /// <summary>
    /// Centres the strip on x = 0 by taking the slot index minus the middle index, times width plus
    /// margin. With three panels of width 4 and margin 1, indexes 0, 1 and 2 give -5, 0 and 5; a
    /// single panel sits at 0.
    /// </summary>
    public float GetNewPosX(int index, float width)
    {
        return (index - (voteViewers.Count - 1) /2.0f) * (width + margin);
    }

    public void RemoveVoteViewer()
    {
        //Server sends to all users to destroy
        voteViewerCollector.RequestRemoveVoteViewer(id);
    }
}
