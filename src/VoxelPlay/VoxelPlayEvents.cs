using UnityEngine;
using UnityEngine.SceneManagement;

namespace VoxelPlay {
    #region Events declarations

    /// <summary>
    /// Player gets damage event
    /// </summary>
    public delegate void OnPlayerGetDamageEvent(ref int damage, int remainingLifePoints);
            
    /// <summary>
    /// Player is killed event
    /// </summary>
    public delegate void OnPlayerIsKilledEvent();

    /// <summary>
    /// A change in the player inventory
    /// </summary>
    public delegate void OnPlayerInventoryEvent(int selectedItemIndex, int prevSelectedItemIndex);

    /// <summary>
    /// A voxel spread event
    /// </summary>
    public delegate bool OnVoxelSpreadBeforeEvent(VoxelDefinition voxeltype, Vector3 newPosition, VoxelDefinition voxelOnNewPosition);

    /// <summary>
    /// An after voxel spread event
    /// </summary>
    public delegate void OnVoxelSpreadAfterEvent(VoxelDefinition voxeltype, Vector3 newPosition);
    # endregion

}
