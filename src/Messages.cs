/*
 * Shows one banner message at a time, with its text and a segment of a shared audio clip, serving
 * MessagesRequestBus requests while enabled. A request made while a message is showing is queued
 * and shown in order afterwards. Each message runs on timers: after the open animation delay the
 * audio starts, after the message duration the Close trigger fires, and after the close animation
 * delay CompleteMessage resets state. It then runs the callback, broadcasts OnMessageShowComplete,
 * and shows the next queued message or hides the root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Messages : MonoBehaviour, MessagesRequestBus.IHandler
{
    public enum MessageType
    {
        NONE = 0,
        READY,
        GO,
        SINGLE_MATCH,
        DOUBLE_MATCH,
        TRIPLE_MATCH,
        WELL_DONE,
        END_OF_CARDS,
        /// <summary>
        /// Equals the number of entries in m_Messages.
        /// </summary>
        __SIZE__,
    }

    private class Message
    {
        /// <summary>
        /// Start offset into the clip, where a negative value counts back from the clip's end;
        /// endAudioTime is how many seconds of playback Update allows before stopping the audio.
        /// </summary>
        public readonly float audioTime;
        public readonly float endAudioTime;
        public readonly string textMessage;

        public Message(float at, float eat, string message)
        {
            audioTime     = at;
            endAudioTime  = eat;
            textMessage   = message;
        }
    }

    private struct PendingMessage
    {
        public MessageType  m_Type;
        public Action       m_OnMessageComplete;
    }

    [Header("References")]
    [SerializeField]
    private GameObject m_Root;
    [SerializeField]
    private Text       m_TextMessage;
    [SerializeField]
    private Animator   m_MessageAnimator;
    [SerializeField]
    private AudioSource m_AudioSource;

    [Header("Duration Settings")]
    [SerializeField]
    private float       m_MessageDuration = 1.0f;
    [SerializeField]
    private float       m_OpenAnimationDuration;
    [SerializeField]
    private float       m_CloseAnimationDuration;

    private readonly    TimerHandler                        m_MessageTimerHandler   = new TimerHandler();
    private readonly    Queue<PendingMessage>               m_PendingMessages       = new Queue<PendingMessage>();
    private             Action                              m_OnMessageComplete;
    /// <summary>
    /// Set when playback starts; Update measures elapsed playback from it.
    /// </summary>
    private             float       							m_StartTime;
	private				float       							m_EndAudioTime;
    /// <summary>
    /// NONE means idle; any other value means a message is on screen, and new requests are queued.
    /// </summary>
    private             MessageType                         m_Type;
    private             Message[]       						m_Messages;

    void Awake()
    {
        // Indexed by (int)MessageType. The NONE entry is null, so NONE must never be shown.
        m_Messages = new Message[]
        {
            null, /* NONE            = 0 */
            new Message(           0f, 1f, "Ready"           ), /* READY           = 1 */
            new Message(        1.8f,  1f, "Go"              ), /* GO              = 2 */
            new Message(      -16.5f,  1.5f, "Single Match"    ), /* SINGLE_MATCH    = 3 */
            new Message(      -14.5f,  1.5f, "Double Match"    ), /* DOUBLE_MATCH    = 4 */
            new Message(      -13.0f,  1.5f, "Triple Match"    ), /* TRIPLE_MATCH    = 5 */
            new Message(      -10.25f, 1.5f, "Well Done"       ), /* WELL_DONE       = 6 */
            new Message(      -7.9f, 1.5f, "End of Cards"    ), /* END OF CARDS    = 7 */
        };
        m_Root.SetActive(false);
    }

    void OnEnable()
    {
        EBus<MessagesRequestBus.IHandler, MessagesRequestBus.Traits>.Connect(this);
    }

    void OnDisable()
    {
        EBus<MessagesRequestBus.IHandler, MessagesRequestBus.Traits>.Disconnect(this);
    }

    void Update()
    {
		float currentTime = Time.time - m_StartTime;
		// Example: GO starts at 1.8 s into the clip with endAudioTime 1, so it is stopped once
		// more than 1 s has elapsed, after about 1.8–2.8 s of the clip has played.
		if (m_AudioSource.isPlaying && currentTime > m_EndAudioTime)
		{
			m_AudioSource.Stop();
		}
    }

    public void ShowMessage(MessageType messageType, Action onMessageComplete = null)
    {
        if (m_Type != MessageType.NONE)
        {
            m_PendingMessages.Enqueue(new PendingMessage{m_Type = messageType, m_OnMessageComplete = onMessageComplete});
            return;
        }

        ShowMessageInternal(messageType, onMessageComplete);
    }

    public bool IsPlayingMessage(MessageType messageType)
    {
        return m_Type == messageType;
    }

    public bool IsPlaying()
    {
        return m_Type != MessageType.NONE;
    }

    private void CloseMessage()
    {
        m_MessageAnimator.SetTrigger("Close");
		// A fresh handler keeps this timer separate from m_MessageTimerHandler, which
		// ShowMessageInternal clears.
		TimerManager.SetTimer(new TimerHandler(), CompleteMessage, m_CloseAnimationDuration);
    }

    private void CompleteMessage()
    {
        // The type and the callback are captured and reset before the callback runs, so a callback
        // that shows a message gets it displayed at once, with its own callback, instead of queued.
        var messageTypeToBroadcast = m_Type;
        var onMessageComplete = m_OnMessageComplete;
        
        m_Type = MessageType.NONE;
        m_OnMessageComplete = null;

        if (onMessageComplete != null)
        {
            onMessageComplete();
        }
        
        EBus<MessagesBus.IHandler, MessagesBus.Traits>.Broadcast(MessagesBus.Events.OnMessageShowComplete, messageTypeToBroadcast);

        // A message shown by the callbacks above keeps the banner; the queue waits for it.
        if (m_Type != MessageType.NONE)
        {
            return;
        }

        if (m_PendingMessages.Count > 0)
        {
            // Queued requests are shown in first-in, first-out order.
            var messageToPlay = m_PendingMessages.Dequeue();
            ShowMessageInternal(messageToPlay.m_Type, messageToPlay.m_OnMessageComplete);
        }
        else
        {
            m_Root.SetActive(false);
        }
    }

    private void ShowMessageInternal(MessageType messageType, Action onMessageComplete)
    {
        m_Type = messageType;
        m_OnMessageComplete = onMessageComplete;

        // Turning the root off first makes it go through an enable even when it is already active
        // between queued messages.
        m_Root.SetActive(false);
        m_Root.SetActive(true);

        int messageTypeIndex = (int)messageType;

		// Example: SINGLE_MATCH has -16.5, so with a 20 s clip playback starts at 3.5 s.
		m_AudioSource.time      = (m_Messages[messageTypeIndex].audioTime < 0 ? m_AudioSource.clip.length : 0) + m_Messages[messageTypeIndex].audioTime;
		m_EndAudioTime          = m_Messages[messageTypeIndex].endAudioTime;
		m_TextMessage.text      = m_Messages[messageTypeIndex].textMessage;

        // Cancels any close timer still pending from an earlier message so it cannot close this
        // one early.
        TimerManager.ClearTimer(m_MessageTimerHandler);

        // Audio starts only after the open animation delay.
        TimerManager.SetTimer(new TimerHandler(), () =>
        {
            m_StartTime = Time.time;
            m_AudioSource.Play();
        },
        m_OpenAnimationDuration);
        
        // With the defaults (duration 1, open delay 0) the close starts 1 s after the message is
        // shown.
        TimerManager.SetTimer(m_MessageTimerHandler, CloseMessage, m_OpenAnimationDuration + m_MessageDuration);
    }
}
