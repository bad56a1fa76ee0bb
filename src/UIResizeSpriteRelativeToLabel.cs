/*
 * Resizes a sprite to fit a label's size plus padding, with a floor set by minSize, and can move
 * the sprite so it is centred on the label. It also runs in the editor and from the context menu.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class UIResizeSpriteRelativeToLabel : MonoBehaviour
{
    public UILabel targetLabel;
    public Vector2 padding;
    public Vector2 minSize;
    public bool changePos;
    public bool useCalculatedSize;

    UISprite _sprite;

    
    [ContextMenu("Update")]
    public void Update()
    {
        if (targetLabel == null)
            return;
        if (_sprite == null)
            _sprite = GetComponent<UISprite>();

        // The label's local scale is multiplied by either its widget size or its printed text
        // size.
        var size = targetLabel.transform.localScale;
        if (!useCalculatedSize)
        {
            size.x *= targetLabel.width;
            size.y *= targetLabel.height;			
        }
        else
        {
            size.x *= targetLabel.printedSize.x;
            size.y *= targetLabel.printedSize.y;
        }

        // Casting to int drops the fraction: a width of 120 with padding 10 gives 130, and a
        // minSize.x of 150 then raises it to 150.
        _sprite.width = (int)(size.x + padding.x);
        _sprite.height = (int)(size.y + padding.y);

        if (_sprite.width < minSize.x)
            _sprite.width = (int)minSize.x;
        if (_sprite.height < minSize.y)
            _sprite.height = (int)minSize.y;

        if (changePos)
        {
            Vector3 pos = targetLabel.transform.localPosition;
            if (targetLabel.pivot != UIWidget.Pivot.Center)
            {
                // Moves from the label's pivot to its centre: a left pivot with width 100 at x 0
                // gives a centre at x 50.
                pos -= new Vector3(size.x * (targetLabel.pivotOffset.x - 0.5f),
                    size.y * (targetLabel.pivotOffset.y - 0.5f));
            }
			
            if (_sprite.pivot != UIWidget.Pivot.Center)
            {
                // Shifts the centre to where the sprite's own pivot must sit so the sprite is
                // centred there.
                pos += new Vector3(_sprite.localSize.x * (_sprite.pivotOffset.x - 0.5f),
                    _sprite.localSize.y * (_sprite.pivotOffset.y - 0.5f));
            }
            _sprite.transform.localPosition = pos;
        }
        _sprite.MarkAsChanged();
    }	
}
