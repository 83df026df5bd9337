/*
 * Drives the garage's car preview. A scene-wide singleton owns the render camera rig, the car
 * visual controllers, and the copilot and diorama instances placed in their containers. Awake
 * sends the camera's output into a texture sized to the game view. CustomUpdateLookAt then moves a
 * holder transform, and the camera inside it, to one of the serialized presets, either by tween or
 * at once, and turns the first car toward or away from the camera. The instantiate methods swap in
 * new copilot or diorama prefabs while keeping the previous instance's local rotation, and the
 * SetActive methods show or hide individual pieces.
 */
using System.Collections.Generic;
using System.Linq;
using DRIVE.Rally.Car;
using DRIVE.Utils;
using DRIVE.Utils.UI;
using DG.Tweening;
using UnityEngine;

public class CarPreviewRenderManager : MonoBehaviourSingleton<CarPreviewRenderManager>
{
    [SerializeField] private Camera renderCamera;
    [SerializeField] private Camera renderCamera2;
    /// <summary>
    /// Parent of the render camera: its local position and rotation place the rig, while the camera
    /// itself only slides along the holder's local forward axis by the preset distance.
    /// </summary>
    [SerializeField] private Transform renderCameraHolder;
    [SerializeField] [Space] private List<CarPreviewCameraPosition> cameraPositions;
    
    [SerializeField] [Space] private Transform carContainer;
    [SerializeField] private GarageCarVisualController carVisualController;
    [SerializeField] private GarageCarVisualController carVisualController2;
    [SerializeField] private GarageCarVisualController carVisualController3;
    public RenderTexture RenderTexture => renderTexture;
    public RenderTexture RenderTexture2 => renderTexture2;
    
    public GarageCarVisualController CarVisualController => carVisualController;
    public GarageCarVisualController CarVisualController2 => carVisualController2; 
    public GarageCarVisualController CarVisualController3 => carVisualController3;
    public Camera CanvasCamera => renderCamera;

    [SerializeField] [Space] private Transform copilotContainer;
    private GameObject copilotObject;
    
    [SerializeField] [Space] private Transform dioramaContainer;
    private GameObject dioramaObject;
    
    private RenderTexture renderTexture;
    private RenderTexture renderTexture2;

    /// <summary>
    /// The render camera draws the preview into a texture of the game view's size, which the
    /// garage's preview image shows.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Vector2 canvasSize = RTSize.GetMainGameViewSize();
        // The third argument requests a 24-bit depth buffer, and the size is truncated to whole
        // pixels, e.g. a 1920.0 x 1080.0 view gives a 1920 x 1080 texture.
        renderTexture = new RenderTexture((int) canvasSize.x, (int) canvasSize.y, 24);
        renderCamera.targetTexture = renderTexture;
    }

    public void CustomUpdateLookAt(CarPreviewCameraPositionType cameraPositionType, bool useTween = true)
    {
        // Takes the first preset whose type matches; with no match it falls back to the first
        // entry, so cameraPositions must hold at least one element or the indexing throws.
        var cameraPosition =
            cameraPositions.FirstOrDefault(x => x.positionType == cameraPositionType) ?? cameraPositions[0];

        // For distance 5 this is (0, 0, 5) in the holder's local space.
        var cameraPositionDistance = Vector3.forward * cameraPosition.distance;
        var position = cameraPosition.position;
        var rotation = Quaternion.Euler(cameraPosition.rotation);
        // carReverse turns the car 180 degrees about the vertical axis so the camera sees it from
        // the other side.
        var carRotation = cameraPosition.carReverse ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
        
        if (useTween)
        {
            // All four tweens last 0.5 s with InOutQuint easing, and SetUpdate(true) makes them
            // run independent of Time.timeScale, so they still play while the game is paused. The
            // method returns right after starting them, and the transforms reach their targets
            // over the following frames.
            DOTween.To(() => renderCameraHolder.localRotation,
                    x => renderCameraHolder.localRotation = x,
                    cameraPosition.rotation, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.InOutQuint);
        
            DOTween.To(() => renderCamera.transform.localPosition,
                    x => renderCamera.transform.localPosition = x,
                    cameraPositionDistance, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.InOutQuint);
        
            DOTween.To(() => renderCameraHolder.localPosition,
                    x => renderCameraHolder.localPosition = x,
                    position, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.InOutQuint);
            
            // Only the first car visual controller is turned; the second and third keep their
            // rotation.
            DOTween.To(() => CarVisualController.transform.localRotation,
                    x => CarVisualController.transform.localRotation = x,
                    carRotation.eulerAngles, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.InOutQuint);
            return;
        }

        // Without tweening, the same four values are applied within a single frame.
        renderCameraHolder.localRotation = rotation;
        renderCamera.transform.localPosition = cameraPositionDistance;
        renderCameraHolder.localPosition = position;
        CarVisualController.transform.localRotation = carRotation;
    }

    public void InstantiateCopilotMesh(GameObject copilotPreview)
    {
        var rotation = Quaternion.identity;
        // The old copilot's local rotation is carried over to the new instance. DestroyImmediate
        // removes the old object at once rather than at the end of the frame, so only one copilot
        // sits in the container afterwards.
        if (copilotObject)
        {
            rotation = copilotObject.transform.localRotation;
            DestroyImmediate(copilotObject);
        }

        // The prefab is parented under copilotContainer and then snapped to the container's local
        // origin.
        copilotObject = Instantiate(copilotPreview, Vector3.zero, Quaternion.identity, copilotContainer);
        copilotObject.transform.localPosition = Vector3.zero;
        copilotObject.transform.localRotation = rotation;
    }

    /// <summary>
    /// Follows the same replace-and-keep-rotation steps as InstantiateCopilotMesh, applied to
    /// dioramaContainer.
    /// </summary>
    public void InstantiateDiorama(GameObject diorama)
    {
        var rotation = Quaternion.identity;
        if (dioramaObject)
        {
            rotation = dioramaObject.transform.localRotation;
            DestroyImmediate(dioramaObject);
        }

        dioramaObject = Instantiate(diorama, Vector3.zero, Quaternion.identity, dioramaContainer);
        dioramaObject.transform.localPosition = Vector3.zero;
        dioramaObject.transform.localRotation = rotation;
    }

    public void SetActive(bool active)
    {
        // Only the render camera's object is toggled; the cars, copilot and diorama keep their
        // state.
        renderCamera.gameObject.SetActive(active);
    }

    public void SetActiveCar(bool active)
    {
        if (CarVisualController != null) CarVisualController.gameObject.SetActive(active);
    }
    
    public void SetActiveCar2(bool active)
    {
        if (CarVisualController2 != null) CarVisualController2.gameObject.SetActive(active);
    }
    
    public void SetActiveCar3(bool active)
    {
        if (CarVisualController3 != null) CarVisualController3.gameObject.SetActive(active);
    }

    public void SetActiveCopilot(bool active)
    {
        // Does nothing until InstantiateCopilotMesh has created a copilot.
        if (copilotObject != null) copilotObject.gameObject.SetActive(active);
    }

    public void SetActiveDiorama(bool active)
    {
        if (dioramaObject != null) dioramaObject.gameObject.SetActive(active);
    }
}

/// <summary>
/// One serialized camera preset: position and rotation (Euler degrees) go to the camera holder,
/// distance goes to the camera along the holder's forward axis, and carReverse sets the car's yaw.
/// </summary>
[System.Serializable]
public class CarPreviewCameraPosition
{
    public CarPreviewCameraPositionType positionType;
    public Vector3 position;
    public float distance;
    public Vector3 rotation;
    public bool carReverse;

    public void Preview()
    {
        // Goes through the singleton and always tweens, since useTween defaults to true.
        var manager = CarPreviewRenderManager.Get;
        manager.CustomUpdateLookAt(positionType);
    }
}
