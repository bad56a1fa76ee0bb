using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One card of VerticalSlider. It sits in one of five places along x: the centre (0), a
/// neighbour's peek place (±halfSlideX) or off screen (±fullSlideX). A half slide moves it one
/// place between the centre and a peek place, a full slide one place between a peek place and off
/// screen, animated over duration seconds or at once. A card away from the centre is tinted with
/// peekColor; ResetColor gives it back its normal colour.
/// </summary>
public class VerticalSliderItem : MonoBehaviour
{
    public enum SlideDirection
    {
        LeftToRight,
        RightToLeft,
    }

    public VerticalSliderItem leftItem = null;
    public VerticalSliderItem rightItem = null;

    public float halfSlideX = 480f;
    public float fullSlideX = 1100f;
    public float duration = 0.3f;

    public List<UIWidget> tintedWidgets = new List<UIWidget>();
    public Color normalColor = Color.white;
    public Color peekColor = Color.gray;

    private bool _isAnimating = false;
    private float _fromX;
    private float _toX;
    private float _elapsed;
    private bool _toCentre;
    private float _setX;

    public bool IsAnimating
    {
        get { return _isAnimating; }
    }

    public void ResetColor()
    {
        SetColor(normalColor);
    }

    void SetColor(Color color)
    {
        tintedWidgets.ForEach(a => a.color = color);
    }

    /// <summary>
    /// One place along the direction between the centre and a peek place: from the centre to the
    /// peek place ahead, or from the peek place behind to the centre. fromCentre instead puts the
    /// card at the peek place ahead of the centre wherever it is (the slider's reset).
    /// </summary>
    public void HalfSlide(SlideDirection direction, bool immediate, bool fromCentre = false)
    {
        float sign = Sign(direction);
        MoveTo(fromCentre ? sign * halfSlideX : LogicalX() + sign * halfSlideX, immediate);
    }

    /// <summary>
    /// One place along the direction between a peek place and off screen: from the peek place
    /// ahead off screen, or from off screen behind to the peek place behind. fromCentre instead
    /// puts the card off screen ahead of the centre wherever it is.
    /// </summary>
    public void FullSlide(SlideDirection direction, bool immediate, bool fromCentre = false)
    {
        float sign = Sign(direction);
        MoveTo(fromCentre ? sign * fullSlideX : LogicalX() + sign * (fullSlideX - halfSlideX), immediate);
    }

    static float Sign(SlideDirection direction)
    {
        return direction == SlideDirection.LeftToRight ? 1f : -1f;
    }

    /// <summary>
    /// Where the card stands for the next move: the end of a move under way, so a move given
    /// meanwhile does not land between places.
    /// </summary>
    float LogicalX()
    {
        return _isAnimating ? _toX : transform.localPosition.x;
    }

    /// <summary>
    /// The move starts where the card is now; immediate puts it at x at once and ends any move
    /// under way.
    /// </summary>
    void MoveTo(float x, bool immediate)
    {
        _toX = x;
        _toCentre = Mathf.Approximately(x, 0f);

        if (immediate || duration <= 0f)
        {
            _isAnimating = false;
            SetX(_toX);
            SetColor(_toCentre ? normalColor : peekColor);
            return;
        }

        _fromX = transform.localPosition.x;
        _setX = _fromX;
        _elapsed = 0f;
        _isAnimating = true;
        // A card coming to the centre is lit as it starts, one leaving it is dimmed when it stops.
        if (_toCentre)
            SetColor(normalColor);
    }

    void SetX(float x)
    {
        Vector3 pos = transform.localPosition;
        pos.x = x;
        transform.localPosition = pos;
        _setX = x;
    }

    void Update()
    {
        if (!_isAnimating)
            return;
        // A card placed from outside meanwhile (the slider's ToStart) stays there: its move ends.
        if (!Mathf.Approximately(transform.localPosition.x, _setX))
        {
            _isAnimating = false;
            return;
        }

        _elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(_elapsed / duration);
        // Eases in and out.
        SetX(Mathf.SmoothStep(_fromX, _toX, t));

        if (t >= 1f)
        {
            _isAnimating = false;
            if (!_toCentre)
                SetColor(peekColor);
        }
    }
}
