/*
 * Drives the underwater screen overlay. A quad in front of the camera is scaled to fill the view,
 * and a material's _WaterLevel and color are set from the water level of the voxels at the camera
 * and at a point 0.7 below it. While the camera voxel holds more than 7 water, fog distance and
 * far clip plane are shortened; otherwise the values captured in Start are restored. SetWaterLevel
 * takes those levels from its caller, while CheckWaterStatus reads them from the world.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelPlay;
//摄像机
public class UnderWaterShow : MonoBehaviour
{
    public Image img;
    
    public Camera camera;

    public Transform cameraTransform;
    
    private bool isUnderwater;
    
    private float standardFarClipPlane;
    private float standardFogDistance;
    
    private VoxelPlayEnvironment env;
    private Vector3 lastPos;

    [SerializeField]
    private float fogDistance = 20;
    [SerializeField]
    private float farClipPlane = 20;

    private float lastNearClipPosX, lastNearClipPosY, lastNearClipPosZ;

    private float waterLevelTop;

    public Material underWaterMat;
    // Use this for initialization
    void Start()
    {
        env = VoxelPlayEnvironment.instance;
        camera = Camera.main;
        // Captured once so leaving water can restore the original far plane and fog distance.
        standardFarClipPlane = camera.farClipPlane;
        standardFogDistance = env.fogDistance;

        // Adjust size of quad so that it covers entire view frustrum
        float h = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // tan(fov/2) times the quad's local z gives half the visible height there; e.g. fov 60, z
        // 1 and aspect 16/9 give h about 0.577, a height of about 1.15 and a width of about 2.05.
        transform.localScale = new Vector3(h * camera.aspect * 2 * transform.localPosition.z, h * 2 * transform.localPosition.z, 0);

        cameraTransform = camera.transform;
    }

    void CheckWaterStatus()
    {
        Vector3 pos = cameraTransform.position - new Vector3(0, 0.7f, 0);
        // The camera sample is taken just past the near clip plane along the view direction.
        Vector3 clipPlanePos = cameraTransform.position + cameraTransform.forward * (camera.nearClipPlane + 0.001f);

        if (clipPlanePos.x == lastNearClipPosX && clipPlanePos.y == lastNearClipPosY && clipPlanePos.z == lastNearClipPosZ)
        {
            return; // nothing changed since last check
        }
        
        lastNearClipPosX = (int)clipPlanePos.x;
        lastNearClipPosY = (int)clipPlanePos.y;
        lastNearClipPosZ = (int)clipPlanePos.z;
        
        isUnderwater = false;

        // get room data at player's position
        Voxel playerVoxel;
        if (env.GetVoxelIndex(pos, out var cgo, out var index, false))
        {
            playerVoxel = cgo.voxels[index];
        }
        else
        {
            playerVoxel = Voxel.Empty;
        }

        VoxelDefinition playerVoxelDefinition = env.voxelDefinitions[playerVoxel.typeIndex];
       
        Voxel cameraVoxel = env.GetVoxel(clipPlanePos, true, false);
        VoxelDefinition cameraVoxelDefinition = env.voxelDefinitions[cameraVoxel.typeIndex];

        // Water level is read as fourteenths of a block above the floored camera height, e.g. y
        // 5.6 with level 10 gives about 5.714.
        float cameraWaterLevel = (int) (cameraTransform.position.y) + cameraVoxel.GetWaterLevel() / 14f;

        // check if cameraPos is inside a water room
        if (cameraVoxel.GetWaterLevel() > 7)
        {
            Vector3 clipPlaneHigPos = clipPlanePos;
            clipPlaneHigPos.y += 1;

            // Water in the block above puts the top one block above the sample and sets
            // isUnderwater; otherwise the top comes from the camera voxel's own level.
            if (env.GetVoxel(clipPlaneHigPos, true, false).GetWaterLevel() > 0)
            {
                isUnderwater = true;
                waterLevelTop = clipPlanePos.y + 1 ;
                
            }
            else
            {
                // 0.0357 adds about half of one fourteenth; level 10 at y 5 gives 5.714 + 0.036,
                // about 5.75.
                waterLevelTop = cameraWaterLevel + 0.0357f;
            }
            env.fogDistance = fogDistance;
            env.UpdateFogMaterialProperties();
            camera.farClipPlane = farClipPlane;
            underWaterMat.color = cameraVoxelDefinition.diveColor;
        }
        else
        {
            // if cameraPos is not inside a water room, check if cameraPos is 0.7 above a waterRoom (i.e. the camera is underwater but cameraPos is outside)
            if (playerVoxel.GetWaterLevel() > 7)
            {
                // Only the lower sample is in water here, so the top is placed 0.9 below the floor
                // of that point, e.g. pos.y 4.3 gives 3.1.
                waterLevelTop = FastMath.FloorToInt(pos.y) - 0.9f;
                underWaterMat.color = playerVoxelDefinition.diveColor;
            }
            else
            {
                waterLevelTop = 0;
            }
            env.fogDistance = standardFogDistance;
            env.UpdateFogMaterialProperties();
            camera.farClipPlane = standardFarClipPlane;
        }
        underWaterMat.SetFloat("_WaterLevel", waterLevelTop);
    }

    public void SetWaterLevel(int cameraWaterLevel,int controllerWaterLevel,Color diveColor)
    {
        // Follows the same steps as CheckWaterStatus but takes both water levels and the color
        // from the caller instead of sampling voxels.
        float pos =  (cameraTransform.position.y) - 0.7f;
        
        float playerWaterLevel = (int) (cameraTransform.position.y) + cameraWaterLevel / 14f;

        // check if cameraPos is inside a water room
        if (cameraWaterLevel > 7)
        {
            // Unlike CheckWaterStatus, the camera case here always uses the level-based top, never
            // the one-block-higher one.
            waterLevelTop = playerWaterLevel + 0.0357f;
            env.fogDistance = fogDistance;
            env.UpdateFogMaterialProperties();
            camera.farClipPlane = farClipPlane;
            underWaterMat.color = diveColor;
        }
        else
        {
            if (controllerWaterLevel > 7)
            {
                waterLevelTop = FastMath.FloorToInt(pos) - 0.9f;
                underWaterMat.color = diveColor;
            }
            else
            {
                waterLevelTop = 0;
            }

            env.fogDistance = standardFogDistance;
            env.UpdateFogMaterialProperties();
            camera.farClipPlane = standardFarClipPlane;
        }
        underWaterMat.SetFloat("_WaterLevel", waterLevelTop);
    }

    /// <summary>
    /// Resets to the out-of-water state: a shader level of zero plus the fog distance and far plane
    /// captured in Start.
    /// </summary>
    public void SetWaterLevel()
    {
        underWaterMat.SetFloat("_WaterLevel", 0);
        env.fogDistance = standardFogDistance;
        env.UpdateFogMaterialProperties();
        camera.farClipPlane = standardFarClipPlane;
    }
}
