/*
 * Animates peeling a note's corner. C is the moving handle and EB the corner's rest point;
 * RenderMaths rotates the back image's pivot and places and rotates the mask from their positions.
 * DragPoint.InitPoint supplies the references through SetMathsReference and sets isInEffect.
 * Update then follows the drag, flies the note off once the handle is over 500 units from EB, or
 * eases the handle back after release. isInEffect and isInteractable are shared with DragPoint;
 * PlayVisualSign and StopVisualSign are called from ConfirmBtnManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoteEffect : MonoBehaviour
{
    
    [Header("Touhcer et Contrainte")]
    [SerializeField] private Transform C;
    [SerializeField] private Transform SB;
    [SerializeField] private Transform EB;
    [SerializeField] private Transform ST;
    /// <summary>
    /// Distances from SB to EB and from ST to EB, measured each time references are set.
    /// </summary>
    [SerializeField] private float R1;
    [SerializeField] private float R2;

    
    [Header("Triangle critique")]
    [SerializeField] private Vector3 T0;
    [SerializeField] private Vector3 T1;
    [SerializeField] private Vector3 T2;
    [SerializeField] private float offset;
    [SerializeField] private float offsetMask;
    
    [Header("Note Object")]
    public Transform noteBackPivot;
    public Transform mask;
    public bool isInEffect;
    public bool isInteractable;
    public bool isInSend;
    public GameObject noteBack;
    public Vector3 p1;
    public Vector3 direction;
    public List<Image> points = new();
    public Button sendButton;
    public Transform signPoint;
    private bool signIsPlay;

    /// <summary>
    /// On a user press, it turns off raycasts on every point except the one named like C, so only
    /// the pressed handle gets input. Update restores all raycasts when the note settles or is
    /// sent.
    /// </summary>
    public void SetMathsReference(Transform c, Transform sb, Transform eb, Transform st, GameObject noteBackPivot, float offsetAngle, float maskOffset, bool isVisualSign){
        C = c;
        SB = sb;
        EB = eb;
        ST = st;
        this.noteBackPivot = noteBackPivot.transform;
        offset = offsetAngle;
        offsetMask = maskOffset;
        R1 = Vector3.Distance(SB.position, EB.position);
        R2 = Vector3.Distance(ST.position, EB.position);
        if(!isVisualSign)
        {
            foreach(Image point in points)
            {
                if(point.name != C.name)
                    point.raycastTarget = false;
            }
        }
    }

    /// <summary>
    /// The hint uses points[3], so points needs at least four entries with a DragPoint each.
    /// isInteractable is set before InitPoint because InitPoint returns early without it.
    /// </summary>
    public void PlayVisualSign()
    {
        points[3].GetComponent<DragPoint>().isSignPoint = true;
        isInteractable = true;
        points[3].GetComponent<DragPoint>().InitPoint(true);
        mask.gameObject.SetActive(true);
        noteBack.SetActive(true);
    }

    /// <summary>
    /// signIsPlay keeps repeated calls from starting a second coroutine.
    /// </summary>
    public void CallVisualSign()
    {
        if(!signIsPlay)
        {
            signIsPlay = true;
            StartCoroutine(VisualSign());
        }
        
    }

    public void PublishWithButton()
    {
        StopVisualSign();
        mask.gameObject.SetActive(false);
        noteBack.SetActive(false);
    }

    /// <summary>
    /// Returns every handle to its origin and clears signIsPlay, which makes the VisualSign loops
    /// exit at their next check.
    /// </summary>
    public void StopVisualSign()
    {
        isInEffect = false;
        foreach(Image point in points)
        {
            point.gameObject.GetComponent<DragPoint>().ResetPoint();
        }
        points[3].GetComponent<DragPoint>().isSignPoint = false;
        signIsPlay = false;
        mask.gameObject.SetActive(false);
        noteBack.SetActive(false);
    }

    /// <summary>
    /// Hint loop: moves C toward signPoint until within 2 units, pauses 0.3 s, moves it back toward
    /// EB until within 2 units, pauses, then repeats while signIsPlay holds. Each frame covers
    /// 3×deltaTime of the remaining gap, about 5% at 60 fps, so the motion eases out.
    /// </summary>
    IEnumerator VisualSign()
    {
        while(signIsPlay)
        {
            while(signIsPlay && Vector3.Distance(signPoint.localPosition, C.localPosition) > 2)
            {
                C.Translate((signPoint.position - C.position) * Time.deltaTime * 3);
                yield return null;
            }
            yield return new WaitForSeconds(.3f);
            while(signIsPlay && Vector3.Distance(EB.position, C.position) > 2)
            {
                C.Translate((EB.position - C.position) * Time.deltaTime * 3);
                yield return null;
            }
            yield return new WaitForSeconds(.3f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isInEffect)
        {
            RenderMaths();
            // Dragging past 500 units from EB switches from following the drag to sending the note
            // away.
            if(Vector3.Distance(EB.position, C.position) > 500)
            {
                isInEffect = false;
                isInSend = true;
                direction = C.position - EB.position;
                // Keeps only the sign of each axis, so (-320, 410) becomes (-1, 1) and the note
                // flies diagonally. An axis that is exactly 0 gives 0/0, which is NaN.
                direction = new Vector3(direction.x / Mathf.Abs(direction.x), direction.y / Mathf.Abs(direction.y), 0);
            }
        } else if (isInSend) {
            // Translate takes p1 itself, not p1 minus C, so each frame's step is 0.1×deltaTime of
            // p1. isInteractable stays false so no handle can start a new drag mid-flight.
            p1 = EB.position + direction * 10000;
            C.Translate(p1 * (Time.deltaTime * .1f));
            RenderMaths();
            isInteractable = false;
            // At 2300 units from EB the send ends. It hides mask and back, restores raycasts, and
            // invokes sendButton's click listeners to publish.
            if(Vector3.Distance(C.position, EB.position) >= 2300) 
            {
                isInSend = false;
                mask.gameObject.SetActive(false);
                noteBack.SetActive(false);
                foreach(Image point in points)
                {
                    point.raycastTarget = true;
                }
                sendButton.onClick.Invoke();
            }
        } else if (C.position != EB.position) {
            // The hint coroutine moves C on its own, so this return step does nothing while it
            // plays.
            if(signIsPlay)
                return;
            C.Translate((EB.position - C.position) * (Time.deltaTime * 5));
            RenderMaths();
            isInteractable = false;
            if(Vector3.Distance(C.position, EB.position) < 10)
            {
                C.position = EB.position;
                RenderMaths();
                isInteractable = true;
                mask.gameObject.SetActive(false);
                noteBack.SetActive(false);
                foreach(Image point in points)
                {
                    point.raycastTarget = true;
                }
            }

            
        } 
    }

    private void RenderMaths()
    {
        // T0 is the midpoint of C and EB. T1 is where the perpendicular bisector of C–EB, the fold
        // line, meets EB's horizontal line. Worked example with C (0,100) and EB (100,0): T0 is
        // (50,50), the angle is -π/4 and distanceX is -50, so T1 is (0,0) and T2 is (50,0).
        // thetaTouch is -90° and the mask sits at (50,50) rotated -45°, before the offsets.
        T0.x = C.position.x + (0.5f * (EB.position.x - C.position.x));
        T0.y = C.position.y + (0.5f * (EB.position.y - C.position.y));
        // Angle du coin en bas à droite
        float angleT1BasDroite = Mathf.Atan2(EB.position.y - T0.y, EB.position.x - T0.x);
        // Distance x pour faire arriver Theta à - pi/2
        float distanceX = (EB.transform.position.y - T0.y);
        float tri = T0.x - Mathf.Tan(angleT1BasDroite) * distanceX;
        T1.x = tri;
        T1.y = EB.position.y;
        T2.x = T0.x;
        T2.y = T1.y;
        
        float thetaTouch = Mathf.Atan2(T1.y - C.position.y, T1.x - C.position.x);
        float thetaConstraint = Mathf.Atan2(T1.y - T0.y, T1.x - T0.x);
        // Folding the angle into [0, π) gives the same mask angle whichever way the fold line is
        // measured.
        if(thetaConstraint < 0) thetaConstraint += Mathf.PI;
        thetaConstraint -= (Mathf.PI / 2);
        

        noteBackPivot.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * (thetaTouch) + offset);
        mask.position = (C.position + EB.position) * 0.5f;
        mask.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * (thetaConstraint) + offsetMask);
    }

    /// <summary>
    /// Places the hint target for note shape index 0 to 4, so the hint aims at a spot that fits
    /// each shape. Any other index puts signPoint at its local origin.
    /// </summary>
    public void changheSignPointPosition(int index)
    {
        Vector3 finalPosition = new Vector3();
        switch (index)
        {
            case 0:
                finalPosition = new Vector3(-20, -20, 0);
                break;
            case 1:
                finalPosition = new Vector3(15, -25, 0);
                break;
            case 2:
                finalPosition = new Vector3(-5, -5, 0);
                break;
            case 3:
                finalPosition = new Vector3(-5, -5, 0);
                break;
            case 4:
                finalPosition = new Vector3(10, 10, 0);
                break;
            default:
                break;
        }
        signPoint.localPosition = finalPosition;
    }

    private void OnDrawGizmos() {
    }
}
