/*
 * Lowers and then raises a nearby object tagged Wall when a collider tagged Player enters this
 * object's trigger. The trigger raises OnHit, and Start subscribes DetectWall to it. DetectWall
 * picks the first Wall collider within 2 units and starts MoveDown. MoveDown chains into MoveUp
 * once the wall reaches the lower target.
 */
using UnityEngine;
using System.Collections;

public class WandAnimation : MonoBehaviour
{

    public delegate void OnHitEvent();

    public event OnHitEvent OnHit;

    Collider[] ObjectsWithinRange;
    /// <summary>
    /// Wall chosen by the latest DetectWall call; both coroutines move it.
    /// </summary>
    Collider Durchgang;
    private int i;
    
    Vector3 newPosition;
    bool isDown;

    // Use this for initialization
    void Start()
    {
        OnHit += DetectWall;
        isDown = false;

    }

    void OnTriggerEnter(Collider other)
    {
        if (IsInContactWithPlayer(other))
        {
            TriggerOnHitEvent();
        }
    }

    private void TriggerOnHitEvent()
    {
        if (OnHit != null)
        {
            OnHit();
        }
    }

    private bool IsInContactWithPlayer(Collider other)
    {
        return other.tag == "Player";
    }

    private void DetectWall() {
        // Overlap order decides which wall is taken when several are in range.
        ObjectsWithinRange = Physics.OverlapSphere(transform.position, 2.0f);
        for (i = 0; i < ObjectsWithinRange.Length; i++) {
            if (ObjectsWithinRange[i].CompareTag("Wall")) {
                Durchgang = ObjectsWithinRange[i];
                // A new hit while a move is running starts another coroutine on the same field.
                StartCoroutine(MoveDown());
                break;
            }
        }
    }

    IEnumerator MoveDown()
    {
        // Each frame moves 1% of the remaining gap; dropping 5 units to within 0.01 takes about
        // 620 frames, so speed depends on frame rate.
        float timeSinceStarted = 0.01f;

        while (true) {
            // x and z come from the wall itself, so only its height changes.
            newPosition = new Vector3(Durchgang.transform.position.x, -5.0f, Durchgang.transform.position.z);
            Durchgang.transform.position = Vector3.Lerp(Durchgang.transform.position, newPosition, timeSinceStarted);

            if (Durchgang.transform.position.y <= newPosition.y + 0.01f) {
                isDown = true;
                break;
            }
            yield return null;
        }

        // Rising starts only after the lowering loop breaks.
        yield return StartCoroutine(MoveUp());
    }

    IEnumerator MoveUp()
    {
        Debug.Log("MoveUp() Called");
        float timeSinceStarted = 0.01f;

        while (true) {
            // Target height is 0 regardless of where the wall started.
            newPosition = new Vector3(Durchgang.transform.position.x, 0.0f, Durchgang.transform.position.z);
            Durchgang.transform.position = Vector3.Lerp(Durchgang.transform.position, newPosition, timeSinceStarted);

            if (Durchgang.transform.position.y >= newPosition.y - 0.01f) {
                isDown = false;
                break;
            }
            yield return null;
        }
    }
}
