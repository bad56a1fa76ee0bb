/*
 * Runs a horizontal carousel of linked items, where each item knows its left and right neighbour.
 * The slider moves a current-item pointer along those links and tells the outgoing and incoming
 * items, plus their outer neighbours, to make half or full slides. Drags with a horizontal delta
 * of at least SlideDeltaX start a move. The arrows show whether a neighbour exists on each side.
 * Start and ToStart make items[0] current and place the rest with left-to-right slides.
 */
using System.Collections.Generic;
using UnityEngine;

public class VerticalSlider : MonoBehaviour
{
    /// <summary>
    /// Smallest absolute horizontal drag delta that starts a slide; smaller deltas are ignored.
    /// </summary>
    public const int SlideDeltaX = 5;

    public List<VerticalSliderItem> items = new List<VerticalSliderItem>();
    public VerticalSliderItem currentItem = null;

    public GameObject arrow_left;
    public GameObject arrow_right;

    void Start()
    {
        // Needs at least one item and both arrow objects assigned.
        currentItem = items[0];
        items[0].ResetColor();
        ResetPosition();
        arrow_left.SetActive(false);
    }

    /// <summary>
    /// items[0] is left in place. items[1] gets a half slide and every later item a full slide, all
    /// left-to-right with both flags set.
    /// </summary>
    public void ResetPosition()
    {
        for (int i = 1; i < items.Count; i++)
        {
            if (i != 1)
                items[i].FullSlide(VerticalSliderItem.SlideDirection.LeftToRight, true, true);
            else
                items[i].HalfSlide(VerticalSliderItem.SlideDirection.LeftToRight, true, true);
        }
    }

    public void ToStart()
    {
        currentItem = items[0];
        items[0].ResetColor();
        // ToStart also snaps item 0 back to the local origin and shows the right arrow without
        // checking for a neighbour.
        items[0].transform.localPosition = Vector3.zero;

        ResetPosition();
        arrow_left.SetActive(false);
        arrow_right.SetActive(true);
    }

    void OnDrag(Vector2 delta)
    {
        // Example: a delta.x of 3 is ignored, a delta.x of -7 calls SlideToLeft, and 8 calls
        // SlideToRight. Zero never reaches Mathf.Sign, which would return 1.
        if (Mathf.Abs(delta.x) < SlideDeltaX)
            return;

        if (Mathf.Sign(delta.x) > 0)
            SlideToRight();
        else
            SlideToLeft();
    }

    public void SlideToLeft()
    {
        // Does nothing while the current item is animating or has no right neighbour.
        if ((currentItem == null) || currentItem.IsAnimating)
            return;
        if (currentItem.rightItem == null)
            return;

        // The outgoing item and its left neighbour get right-to-left slides with the second
        // argument true. The incoming item and its right neighbour get the same slides with false.
        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);
        if (currentItem.leftItem != null)
            currentItem.leftItem.FullSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);

        currentItem = currentItem.rightItem;
        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.RightToLeft, false);
        if (currentItem.rightItem != null)
            currentItem.rightItem.FullSlide(VerticalSliderItem.SlideDirection.RightToLeft, false);

        arrow_right.SetActive(currentItem.rightItem != null);
        arrow_left.SetActive(currentItem.leftItem != null);
    }

    /// <summary>
    /// Same moves as SlideToLeft, but every call passes true as the second argument.
    /// </summary>
    public void SlideToLeftImmediately()
    {
        if ((currentItem == null) || currentItem.IsAnimating)
            return;
        if (currentItem.rightItem == null)
            return;

        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);
        if (currentItem.leftItem != null)
            currentItem.leftItem.FullSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);

        currentItem = currentItem.rightItem;
        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);
        if (currentItem.rightItem != null)
            currentItem.rightItem.FullSlide(VerticalSliderItem.SlideDirection.RightToLeft, true);

        arrow_right.SetActive(currentItem.rightItem != null);
        arrow_left.SetActive(currentItem.leftItem != null);
    }

    /// <summary>
    /// Mirror of SlideToLeft: it moves to the left neighbour and uses left-to-right slides. The
    /// outgoing pair passes true and the incoming pair passes false.
    /// </summary>
    public void SlideToRight()
    {
        if ((currentItem == null) || currentItem.IsAnimating)
            return;
        if (currentItem.leftItem == null)
            return;

        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);
        if (currentItem.rightItem != null)
            currentItem.rightItem.FullSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);

        currentItem = currentItem.leftItem;
        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.LeftToRight, false);
        if (currentItem.leftItem != null)
            currentItem.leftItem.FullSlide(VerticalSliderItem.SlideDirection.LeftToRight, false);

        arrow_right.SetActive(currentItem.rightItem != null);
        arrow_left.SetActive(currentItem.leftItem != null);
    }

    /// <summary>
    /// Same moves as SlideToRight, but every call passes true as the second argument.
    /// </summary>
    public void SlideToRightImmediately()
    {
        if ((currentItem == null) || currentItem.IsAnimating)
            return;
        if (currentItem.leftItem == null)
            return;

        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);
        if (currentItem.rightItem != null)
            currentItem.rightItem.FullSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);

        currentItem = currentItem.leftItem;
        currentItem.HalfSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);
        if (currentItem.leftItem != null)
            currentItem.leftItem.FullSlide(VerticalSliderItem.SlideDirection.LeftToRight, true);

        arrow_right.SetActive(currentItem.rightItem != null);
        arrow_left.SetActive(currentItem.leftItem != null);
    }

    /// <summary>
    /// Returns the GameObject name of the right neighbour, or an empty string when there is none.
    /// </summary>
    public string GetNextRightItem()
    {
        if (currentItem == null || currentItem.rightItem == null)
            return string.Empty;
        return currentItem.rightItem.name;
    }

    /// <summary>
    /// Returns the GameObject name of the left neighbour, or an empty string when there is none.
    /// </summary>
    public string GetNextLeftItem()
    {
        if (currentItem == null || currentItem.leftItem == null)
            return string.Empty;
        return currentItem.leftItem.name;
    }
}
