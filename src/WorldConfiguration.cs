/*
 * Maps each world type to a configuration asset that pairs a crafting recipe book with a world
 * definition. WorldSetup looks up either part by type and returns null for types with no entry.
 * Both asset types can be created from the editor's asset menu, and the map is a concrete
 * Serializable subclass of the library's serializable dictionary.
 */
using UnityEngine;
using VoxelPlay;
using System;
using RotaryHeart.Lib.SerializableDictionary;

[CreateAssetMenu(fileName = "WorldSetup", menuName = "WorldSetup", order = 1)]
public class WorldSetup : ScriptableObject
{
    public WorldTypeDictionary dictionary;

    public CraftingRecipeBook GetCraftingRecipeBook(WorldType type)
    {
        if(dictionary.ContainsKey(type))
            return dictionary[type].book;
        return null;
    }
    
    public WorldDefinition GetWorld(WorldType type)
    {
        if(dictionary.ContainsKey(type))
            return dictionary[type].world;
        return null;
    }
}

[CreateAssetMenu(fileName = "WorldConfig", menuName = "WorldConfig", order =1)]
public class WorldConfiguration : ScriptableObject
{
    public CraftingRecipeBook book;
    public WorldDefinition world;
}

[Serializable]
public class WorldTypeDictionary : SerializableDictionaryBase<WorldType, WorldConfiguration> { }
