/*
 * Drives a held-item preview made of a six-faced textured cube, a flat sprite, a mesh item and a
 * hand mesh. Each SetBlock or SetItem call first hides the cube, sprite and item renderers and
 * then enables at most one of them, so these previews never overlap. The hand mesh is enabled on
 * the item and empty-hand paths and is never disabled here. VoxelDictionary is a serializable map
 * from int to voxel definition.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

[Serializable]
public class VoxelDictionary : SerializableDictionaryBase<int, VoxelPlay.VoxelDefinition>
{
}

public class VoxelBlock : MonoBehaviour
{
    public Renderer handMesh;
    public MeshRenderer top;
    public MeshRenderer[] sides;
    public MeshRenderer bottom;
    public Material topMaterial;
    public Material sideMaterial;
    public Material bottomMaterial;
    public MeshRenderer spriteItem;
    public Material spriteMaterial;
    public MeshFilter itemMesh;
    public MeshRenderer item;
    
    /// <summary>
    /// True while the item material already holds defaultTexture, which lets SetItem(Mesh) skip
    /// reassigning it. SetItem with an explicit texture clears this flag.
    /// </summary>
    private bool usingDefaultTexture = false;
    public Texture2D defaultTexture;
    public Texture2D utilityBlockTexture;

    public void SetBlock(VoxelPlay.ItemDefinition item)
    {
            if(item == null)
            {
                SetBlock();
            }
            else
            {
                switch(item.category)
                {
                    case VoxelPlay.ITEM_CATEGORY.Block:
                        VoxelPlay.VoxelDefinition voxelDefinition = item.voxelType;
                        // Voxels with a custom render type show the generic utility texture on the
                        // cube instead of their own face textures.
                        if(voxelDefinition.renderType == VoxelPlay.RenderType.Custom || voxelDefinition.renderType == VoxelPlay.RenderType.CustomRotate)
                        {
                            SetUtilityBlock();
                        }
                        else
                        {
                            SetBlock(voxelDefinition.textureTop, voxelDefinition.textureSide, voxelDefinition.textureBottom);
                        }
                        break;
                    case VoxelPlay.ITEM_CATEGORY.Utility:
                    case VoxelPlay.ITEM_CATEGORY.Ornament:
                    case VoxelPlay.ITEM_CATEGORY.FoodMade:
                        // If the mesh is missing, or the category is not handled here, the method
                        // returns without hiding anything, so the previous preview stays visible.
                        if(item.mesh != null)
                            SetItem(item.mesh);
                    break;
                }
            }      
    }

    public void SetUtilityBlock()
    {
        EnableItem(false);
        EnableBlock(false);
        EnableSprite(false);

        topMaterial.SetTexture("_MainTex", utilityBlockTexture);
        
        // The sides and bottom reuse topMaterial, so all of them show the single utility texture.
        for(int i = 0; i < sides.Length; i++)
        {
            sides[i].material = topMaterial;
        }
        bottom.material = topMaterial;

        EnableBlock(true);
    }

    /// <summary>
    /// A call with only a top texture resolves to the one-parameter sprite overload below. This
    /// cube version runs only when a side or bottom argument is passed explicitly, even if that
    /// argument is null.
    /// </summary>
    public void SetBlock(Texture2D textureTop, Texture2D textureSide = null, Texture2D textureBottom = null)
    {
        EnableItem(false);
        EnableBlock(false);
        EnableSprite(false);

        // When all three textures are missing, every preview renderer stays hidden.
        if (!textureTop && !textureSide && !textureBottom) return;

        topMaterial.SetTexture("_MainTex", textureTop);

        if (textureSide)
        {
            sideMaterial.SetTexture("_MainTex", textureSide);
        }
        top.material = topMaterial;

        for (int i = 0; i < sides.Length; i++)
        {
            // Without a side texture, the sides fall back to topMaterial. With top and side
            // textures both set, every side renderer uses sideMaterial.
            sides[i].material = textureSide ? sideMaterial : topMaterial;
        }

        if (textureBottom)
        {
            bottomMaterial.SetTexture("_MainTex", textureBottom);
            bottom.material = bottomMaterial;
        }
        else
        {
            bottom.material = topMaterial;
        }

        EnableBlock(true);
    }
    
    /// <summary>
    /// Sprite preview that shows the top texture alone on a flat renderer; a null texture leaves
    /// everything hidden.
    /// </summary>
    public void SetBlock(Texture2D textureTop)
    {
        EnableItem(false);
        EnableBlock(false);
        EnableSprite(false);

        if (!textureTop)  return;

        spriteMaterial.SetTexture("_MainTex", textureTop);
        spriteItem.material = spriteMaterial;

        EnableSprite(true);
    }
    
    public void SetBlock()
    {
        EnableBlock(false);
        EnableSprite(false);
        EnableItem(false);
        
        // Empty hand: only the hand mesh is shown.
        handMesh.enabled = true;
    }

    public void EnableBlock(bool value)
    {
        top.enabled = value;

        for (int i = 0; i < sides.Length; i++)
        {
            sides[i].enabled = value;
        }

        bottom.enabled = value;
    }
    
    public void EnableSprite(bool value)
    {
        spriteItem.enabled = value;
    }

    void OnEnable()
    {
        topMaterial.EnableKeyword("_MainTex");
        sideMaterial.EnableKeyword("_MainTex");
        bottomMaterial.EnableKeyword("_MainTex");
    }

    public void EnableItem(bool value)
    {
        item.enabled = value;
    }

    public void SetItem(Mesh meshItem, Texture2D texture)
    {
        EnableItem(false);
        EnableBlock(false);
        EnableSprite(false);
        
        handMesh.enabled = true;

        itemMesh.sharedMesh = meshItem;
        // Reading Renderer.material gives this renderer its own material instance, so the texture
        // change does not reach other objects that share the original material.
        item.material.mainTexture = texture;
        usingDefaultTexture = false;
        EnableItem(true);
    }
    
    public void SetItem(Mesh meshItem)
    {
        EnableItem(false);
        EnableBlock(false);
        EnableSprite(false);
        
        handMesh.enabled = true;

        itemMesh.sharedMesh = meshItem;
        // Assigns defaultTexture only when the last texture set was something else, which avoids a
        // redundant assignment.
        if (!usingDefaultTexture)
        {
            usingDefaultTexture = true;
            item.material.mainTexture = defaultTexture;
        }
        EnableItem(true);
    }
}
