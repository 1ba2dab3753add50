/*
 * Shows queued short messages one at a time on the attached label. The static Register localizes
 * text into a queue that every instance shares. Update starts ShowMessage whenever the queue has
 * items and none is on screen, and each message stays for showTime seconds before the label is
 * cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;

public class FrontShortMessageController : MonoBehaviour {

    public enum Priority
    {
        Normal,
        High,
    }

    UILabel label;
    
    private static Queue<string> messageQueue= new Queue<string>();

    bool isShowMessage = false;

    public float showTime = 3.0f;

    void Awake()
    {
        label = GetComponent<UILabel>();
    }

    void OnDisable()
    {
        // Clears the flag so Update can start a new message after re-enabling, even if a running
        // ShowMessage never reached its end.
        isShowMessage = false;
    }

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        if (messageQueue.Count > 0 && !isShowMessage)
        {
            StartCoroutine(ShowMessage());
        }
        
	}

    public static void Register( string message, Priority priority = Priority.Normal )
    {

        string totalMessage = LocalizeManager.Get(message);

        messageQueue.Enqueue(totalMessage);

    }

    public IEnumerator ShowMessage()
    {
        isShowMessage = true;
        label.text = messageQueue.Dequeue();

        yield return new WaitForSeconds(showTime);

        label.text = string.Empty;

        isShowMessage = false;
    }

}
