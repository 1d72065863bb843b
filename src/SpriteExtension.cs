/*
 * Sets a SpriteRenderer's or UI Image's sprite by name from Reg.Instance.UnitySprites; a name with
 * no match sets the sprite to null.
 */
using UnityEngine;
using System.Linq;

public static class SpriteExtension
{
    public static void SetSprite(this SpriteRenderer sprite, string spriteName)
    {
        sprite.sprite = Reg.Instance.UnitySprites.FirstOrDefault(q => q.name == spriteName);
    }

    public static void SetSprite(this UnityEngine.UI.Image sprite, string spriteName)
    {
        sprite.sprite = Reg.Instance.UnitySprites.FirstOrDefault(q => q.name == spriteName);
    }
}
