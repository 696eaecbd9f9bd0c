/*
 * Walks the player along its facing direction at walkSpeed units per second, only while isMoving
 * is true. Movement starts off. Countdown's OnLevelStart turns it on, and the
 * RaycastingForMovementPauseTrigger on the same object pauses and resumes it.
 * LevelCompleteTrigger's OnLevelEnd stops it and removes all four subscriptions.
 */
using UnityEngine;

public class PlayerControllerScript : MonoBehaviour
{
    public float walkSpeed;

    private Vector3 moveDirection;
    private CharacterController controller;

    private bool isMoving;

    private RaycastingForMovementPauseTrigger raycastingForMovementPauseTrigger;
    private Countdown countdownScript;
    private LevelCompleteTrigger levelCompleteTriggerScript;

    void Start()
    {
        isMoving = false;
        moveDirection = Vector3.zero;
        controller = GetComponent<CharacterController>();

        SubscribeToEvents();
    }

    void Update()
    {
        if (isMoving)
        {
            GenerateMovementVector();
            Move();
        }
    }

    private void Move()
    {
        // Multiplying by Time.deltaTime makes walkSpeed a per-second rate: at 3 units/s and 0.02 s
        // per frame, the player moves 0.06 units.
        controller.Move(moveDirection * Time.deltaTime);
    }

    private void GenerateMovementVector()
    {
        // The vertical part is dropped without renormalizing, so looking up or down slows the
        // walk. At 60° pitch the horizontal length is 0.5, which halves the speed.
        moveDirection = transform.forward;
        moveDirection.y = 0;
        moveDirection *= walkSpeed;
    }

    private void PauseMovement()
    {
        isMoving = false;
    }

    private void UnpauseMovement()
    {
        isMoving = true;
    }

    /// <summary>
    /// Unsubscribing here keeps OnLevelStart and OnRestartMovement from moving the player after the
    /// level ends.
    /// </summary>
    private void StopMovement()
    {
        PauseMovement();
        UnsubscribeFromEvents();
    }

    private void UnsubscribeFromEvents()
    {
        raycastingForMovementPauseTrigger.OnPauseMovement -= PauseMovement;
        raycastingForMovementPauseTrigger.OnRestartMovement -= UnpauseMovement;
        levelCompleteTriggerScript.OnLevelEnd -= StopMovement;
        countdownScript.OnLevelStart -= UnpauseMovement;
    }

    private void SubscribeToEvents()
    {
        // Each lookup logs an error when its object or component is missing; the four
        // subscriptions at the end use all three references.
        raycastingForMovementPauseTrigger = GetComponent<RaycastingForMovementPauseTrigger>();
        if (raycastingForMovementPauseTrigger == null)
        {
            Debug.LogError("Script 'RaycastingForMovementPauseTrigger' auf aktuellem GameObject nicht gefunden");
        }

        GameObject LevelCompleteTriggerGameObject = GameObject.FindGameObjectWithTag("LevelCompleteTrigger");
        if (LevelCompleteTriggerGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
        }
        else
        {
            levelCompleteTriggerScript = LevelCompleteTriggerGameObject.GetComponent<LevelCompleteTrigger>();
            if (levelCompleteTriggerScript == null)
            {
                Debug.LogError("Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
            }
        }

        GameObject countdownGameObject = GameObject.FindGameObjectWithTag("Countdown");
        if (countdownGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
        }
        else
        {
            countdownScript = countdownGameObject.GetComponent<Countdown>();
            if (countdownScript == null)
            {
                Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            }
        }

        raycastingForMovementPauseTrigger.OnPauseMovement += PauseMovement;
        raycastingForMovementPauseTrigger.OnRestartMovement += UnpauseMovement;
        levelCompleteTriggerScript.OnLevelEnd += StopMovement;
        countdownScript.OnLevelStart += UnpauseMovement;
    }
}
