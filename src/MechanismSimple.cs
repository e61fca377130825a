/*
 * Drives a door prop: Start shows the lit model, and OnDoorActive switches to the normal model and
 * runs the opening sequence. Opening disables the door mesh collider, stops the wave timer, places
 * the door arrow, and plays sound, animation and message. After the clip length plus one second,
 * it hands the camera to a feature shot for cameraInterval seconds. OnDoorClose restores the
 * collider and removes the arrow.
 */
using UnityEngine;
using System.Collections;

public class MechanismSimple : MonoBehaviour
{
    public Animation anim;
    public Animation animDoorVortex;
    public float cameraInterval;

    public GameObject _lightingEnabledModel;
    public GameObject _normalModel;


    void Start()
    {
        if (_lightingEnabledModel)
        {
            _lightingEnabledModel.SetActiveRecursively(true);
            // _normalModel must be assigned whenever the lit model is, and ChangeDoorState always
            // needs it to have a child named doorMesh.
            _normalModel.SetActiveRecursively(false);
        }
    }

    void Update() { }

    void OnDoorActive()
    {
        if (_lightingEnabledModel)
        {
            _lightingEnabledModel.SetActiveRecursively(false);
            _normalModel.SetActiveRecursively(true);
        }
        StartCoroutine(OnDoorOpen());
    }

    void OnDoorClose()
    {
        ChangeDoorState(false);
    }

    IEnumerator OnDoorOpen()
    {
        ChangeDoorState(true);

        SoundManager.Instance.PlaySoundEffect("door_open");

        anim.Play("open");

        string message = LanguageTextManager.GetString("IDS_DOOR_OPEN");
        MessageController.Instance.AddMessage(message, MessageController.Instance.SHOW_INTERVAL, true);

        float animationDuraction = anim.GetClip("open").length;
        // Example: a 2 s open clip delays the camera cue by 3 s.
        yield return new WaitForSeconds(animationDuraction + 1);

        CameraController.Inst().SetFeatureCamera(null, cameraInterval, null, string.Empty);
        yield return new WaitForSeconds(cameraInterval);
    }

    void ChangeDoorState(bool open)
    {
        GameObject doorMesh = _normalModel.transform.FindChild("doorMesh").gameObject;

        if (open)
        {
            CombatController.Instance.StopTimer(EW_Timer.WAVE_LIMITED);
            CombatController.Instance._hud.SetTimer(-1);

            // With its collider off, the door mesh no longer collides with anything.
            doorMesh.collider.enabled = false;

            CombatController.Instance.SetDoorArrow(doorMesh.transform);
        }
        else
        {
            doorMesh.collider.enabled = true;

            CombatController.Instance.RemoveDoorArrow();
        }
    }
}
