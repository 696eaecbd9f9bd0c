using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Diese Klasse zeigt Nachrichten auf der UI und abonniert die Nachrichten
/// aller relevanten Objekte am Anfang des Levels
/// </summary>
public class InfoPanel : MonoBehaviour
{

    //Event Deklarationen für die Countdown Events
    public delegate void OnShowCountdownEvent();
    public event OnShowCountdownEvent OnShowCountdownForLevelEnd;
    public event OnShowCountdownEvent OnShowCountdownForLevelStart;
    //Für Nachrichten die auf der UI gezeigt werden
    public delegate void OnShowMessageEvent(string message);
    public event OnShowMessageEvent OnShowMessage;

    public float timeToShowMessages;

    //die Nachrichten
    public string pickupsLeftMessage;
    public string nextLevelMessage;
    public string startLevelMessage;

    private void Start()
    {
        // Subscribe before asking for the start countdown, so that Hide is already registered for
        // the countdown's OnLevelStart.
        SubscribeToEvents();
        ShowCountdownAtLevelStart();//direkt zu Anfang des Levels etwas anzeigen
    }

    /// <summary>
    /// Sucht erst das LevelCompleteTrigger und abonniert die Events,
    /// danach sucht es den Countdown und abonniert auch dessen Events
    /// </summary>
    private void SubscribeToEvents(){
        //Das GameObject mit Script "LevelCompleteTrigger" muss den Tag haben
        GameObject levelCompleteTriggerObj = GameObject.FindGameObjectWithTag("LevelCompleteTrigger");

        // A missing trigger or script is only logged, and the countdown lookup below still runs.
        if (levelCompleteTriggerObj == null)
        {
            Debug.LogError("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
        }else{
            LevelCompleteTrigger levelCompleteTrigger = levelCompleteTriggerObj.GetComponent<LevelCompleteTrigger>();

            if(levelCompleteTrigger == null)
            {
                Debug.LogError("'Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
            }else{
                levelCompleteTrigger.OnLevelEnd += ShowCountdownAtLevelEnd;
                levelCompleteTrigger.OnPickupsLeft += ShowPickupsLeft;
            }
        }

        GameObject countdown = GameObject.FindGameObjectWithTag("Countdown");

        if (countdown == null)
        {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
        }
        else
        {
            Countdown countdownScript = countdown.GetComponent<Countdown>();
            if (countdownScript == null)
            {
                Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            }
            else
            {
                //Panel ausblenden, sobald das Level startet
                countdownScript.OnLevelStart += Hide;
            }
        }
    }

    private void ShowCountdownAtLevelStart(){
        // Stays visible until the countdown's OnLevelStart calls Hide.
        ShowMessage(startLevelMessage,false);//Nachricht bleibt an
        OnShowCountdownForLevelStart();//Countdown zu Beginn des Levels zeigen
    }

    private void ShowCountdownAtLevelEnd(){
        ShowMessage(nextLevelMessage,false);
        InvokeOnShowCountdownEvent();
    }

    private void Hide(){
        // Deactivating the whole GameObject also stops any running HideAfterTime coroutine, so a
        // pending timed hide ends here.
        gameObject.SetActive(false);
    }

    private void ShowPickupsLeft(){
        ShowMessage(pickupsLeftMessage,true);//Nachricht wird danach ausgeblendet
    }

    /// <summary>
    /// Zeigt die übergebene Nachricht auf der UI
    /// und blendet diese ggf. danach aus
    /// </summary>
    /// <param name="message">zu zeigende Nachricht</param>
    /// <param name="isHidingAfterwards">bestimmt ob die Nachricht nach einiger Zeit ausgeblendet wird</param>
    public void ShowMessage(string message, bool isHidingAfterwards){
        // Activate first, because Unity cannot start a coroutine on an inactive GameObject, so the
        // timed hide below would fail.
        Show();
        InvokeOnShowMessageEvent(message);
        // A new message ends an earlier timed hide, so that one cannot close it.
        StopAllCoroutines();
        if(isHidingAfterwards)StartCoroutine(HideAfterTime());
    }

    //Die UI anzeigen
    private void Show(){
        gameObject.SetActive(true);
    }

    private IEnumerator HideAfterTime(){
        // Scaled game time, so a timeScale of 0 holds the message indefinitely.
        yield return new WaitForSeconds(timeToShowMessages);
        Hide();
    }

    /// <summary>
    /// Without subscribers nothing is raised.
    /// </summary>
    private void InvokeOnShowCountdownEvent()
    {
        if (OnShowCountdownForLevelEnd != null)
        {
            OnShowCountdownForLevelEnd();
        }
    }

    private void InvokeOnShowMessageEvent(string message)
    {
        if (OnShowMessage != null)
        {
            OnShowMessage(message);
        }
    }
}
