/*
 * Drag handle on a note corner that drives NoteEffect's page-peel effect. When pressed, it gathers
 * the corner points and back image under the matching point and attaches that point to this
 * handle. It then passes the handle, the SB/EB/ST reference transforms and angle offsets to
 * NoteEffect.SetMathsReference. While NoteEffect.isInEffect holds, dragging moves the handle to
 * the pointer. Releasing clears that flag, and NoteEffect.Update then eases the handle back or
 * finishes a send.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragPoint : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// The element of points whose name equals this GameObject's name, found in InitPoint. It
    /// becomes the parent the other points and the back hang from.
    /// </summary>
    private GameObject currentPoint;
    public List<GameObject> points = new(); 
    public GameObject back;
    public GameObject mask;
    public GameObject parent;
    public NoteEffect noteEffect;
    public Transform SB;
    public Transform EB;
    public Transform ST;
    public float offset;
    public float offsetMask;
    public bool isSignPoint;
    /// <summary>
    /// Local position that ResetPoint restores.
    /// </summary>
    public Vector3 originOfPoint;

    /// <summary>
    /// isVisualSign is true when NoteEffect.PlayVisualSign starts the automatic hint, and false on
    /// a user press. It returns at once while NoteEffect is not interactable, so a press during a
    /// return or send animation does nothing.
    /// </summary>
    public void InitPoint(bool isVisualSign)
    {
        if(!noteEffect.isInteractable)
            return;
        
        // Init point
        foreach(GameObject p in points)
        {
          // Points and back are first moved back under parent, undoing any nesting left by an
          // earlier press. Reparenting back on each pass ends the same as doing it once.
          p.transform.SetParent(parent.transform);
          back.transform.SetParent(parent.transform);
        }
        // Point names should be unique, and one must match this object's name, or currentPoint is
        // not set to this handle's point.
        foreach(GameObject p in points)
        {
            if(p.name == this.gameObject.name)
            {
                currentPoint = p;
            }
        }
        // Back and the other points hang from currentPoint, and currentPoint hangs from this
        // handle, so moving the handle moves the whole set. currentPoint is snapped onto the
        // handle with zero rotation so they start aligned.
        back.transform.SetParent(currentPoint.transform);
        foreach(GameObject p in points)
        {
            if(p.name != currentPoint.name)
            {
                p.transform.SetParent(currentPoint.transform);
            }
        }
        currentPoint.transform.SetParent(this.gameObject.transform);
        currentPoint.transform.position = this.gameObject.transform.position;
        currentPoint.transform.eulerAngles = new Vector3(0, 0, 0);
        // EB is placed at the handle's starting spot, so the handle-to-EB distance starts at 0 and
        // grows as it is dragged.
        EB.position = this.gameObject.transform.position;
        noteEffect.SetMathsReference(this.gameObject.transform, SB, EB, ST, currentPoint, offset, offsetMask, isVisualSign);

        if(!noteEffect.isInteractable)
            return;
        noteEffect.isInEffect = true;
        // Only the hint path starts the coroutine. CallVisualSign ignores the call if it is
        // already running.
        if(isVisualSign)
            noteEffect.CallVisualSign();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Pressing hides back and mask and stops any running hint, which resets every point to
        // originOfPoint. StopVisualSign also clears isSignPoint on the handle at points[3] before
        // the check below runs.
        if(noteEffect.enabled)
        {
            back.SetActive(false);
            mask.SetActive(false);
            noteEffect.StopVisualSign();
            if(!isSignPoint)
                InitPoint(false);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Each block checks whether EB sits on one of the four edges, at local x or y between 49
        // and 51 from 0 in either direction. If the pointer is past EB's converted position on
        // that axis, outward from the note, the drag ends without moving. For example, with EB at
        // local x 50 and the pointer's x greater than EB's, isInEffect becomes false.
        if(!noteEffect.isInteractable)
            return;
        if(noteEffect.isInEffect) 
        {
            if(EB.localPosition.x > 49 && EB.localPosition.x < 51)
                if(Input.mousePosition.x > this.transform.parent.TransformPoint(EB.localPosition).x)
                {
                    noteEffect.isInEffect = false;
                    return;
                }
            if(EB.localPosition.x < -49 && EB.localPosition.x > -51)
                if(Input.mousePosition.x < this.transform.parent.TransformPoint(EB.localPosition).x)
                {
                    noteEffect.isInEffect = false;
                    return;
                }
            if(EB.localPosition.y > 49 && EB.localPosition.y < 51)
                if(Input.mousePosition.y > this.transform.parent.TransformPoint(EB.localPosition).y)
                {
                    noteEffect.isInEffect = false;
                    return;
                }
            if(EB.localPosition.y < -49 && EB.localPosition.y > -51)
                if(Input.mousePosition.y < this.transform.parent.TransformPoint(EB.localPosition).y)
                {
                    noteEffect.isInEffect = false;
                    return;
                }
            // The screen-space pointer position is used directly as the handle's world position.
            // Back and mask are shown only once the handle actually moves.
            this.gameObject.transform.position = Input.mousePosition;
            back.SetActive(true);
            mask.SetActive(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // After release, NoteEffect.Update either pulls the handle back toward EB or keeps a
        // triggered send going.
        noteEffect.isInEffect = false;
    }

    public void ResetPoint()
    {
        this.gameObject.transform.localPosition = originOfPoint;
    }

    /// <summary>
    /// Marks this handle as a sign point, so a press no longer calls InitPoint, and re-allows
    /// interaction on NoteEffect.
    /// </summary>
    public void ResetIsSignPoint()
    {
        isSignPoint = true;
        noteEffect.isInteractable = true;
    }
}
