/*
 * Keeps one Receiver per Transform and broadcasts each message to every receiver whose callback is
 * not null. Register and UnRegister keep the dictionary and the list in step. Registering a
 * Transform a second time replaces its callback instead of adding a second entry. The static
 * helpers look up the BaseScene, take the MessageBox on it and broadcast an EnumSMS or
 * EnumSMSExtra. If either one is missing, the message is dropped without any error.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageBox : MonoBehaviour {

    public Dictionary<Transform, Receiver> RegisteredReceivers = new Dictionary<Transform, Receiver>();
    /// <summary>
    /// Holds the same Transforms as the dictionary keys, in the order they were registered.
    /// </summary>
    public List<Transform> registered = new List<Transform>();

    //returns true if t is already registered.
    public bool IsRegistered(Transform t)
    {
        if (RegisteredReceivers.ContainsKey(t))
        {
            return true;
        }
        return false;
    }

    //registers t with the mailbox to receive messages.
    public void Register(Transform t, Receiver.ReceiverCallBack OnReceiveSms)
    {
        if(RegisteredReceivers.ContainsKey(t))
        {
            RegisteredReceivers[t].onReceiveSmsCallback = OnReceiveSms;
                return;
        }

        registered.Add(t);
        Receiver receiver = new Receiver(t, OnReceiveSms);
        RegisteredReceivers.Add(t, receiver);
    }

    //unregisters t from the mailbox.
    public void UnRegister(Transform t)
    {
        if (RegisteredReceivers.ContainsKey(t))
        {
            registered.Remove(t);
            RegisteredReceivers.Remove(t);
        }
    }

    //sends sms messages to receivers
    public void SendSMS(Message message)
    {
        // A callback must not call Register or UnRegister here, because changing the dictionary
        // while it is being enumerated throws InvalidOperationException.
        foreach(Receiver receiver in RegisteredReceivers.Values)
        {
            if(receiver.onReceiveSmsCallback != null)
            {
                receiver.onReceiveSmsCallback(this, message);
            }
        }
    }

    //finds messenger component and sends an enumsms
    public static void SendEnumSMS(Transform t, ENUMSMS_TYPE type)
    {
        // This searches the scene on every call, so the first BaseScene found decides which
        // MessageBox is used.
        BaseScene scene = FindObjectOfType<BaseScene>();
        if (scene != null)
        {
            MessageBox box = scene.GetComponent<MessageBox>();
            if (box != null)
            {
                box.SendSMS(new EnumSMS(t, type));
            }
        }
    }

    //finds messenger component and sends an enumsms with extra info
    public static void SendEnumSMSExtra(Transform t, ENUMSMS_TYPE type, object obj)
    {
        BaseScene scene = FindObjectOfType<BaseScene>();
        if (scene != null)
        {
            MessageBox box = scene.GetComponent<MessageBox>();
            if (box != null)
            {
                box.SendSMS(new EnumSMSExtra(t, type, obj));
            }
        }
    }

}

public class Receiver {
    public Transform receiver;

    /// <summary>
    /// Callbacks receive the sending MessageBox as well as the message.
    /// </summary>
    public delegate void ReceiverCallBack(MessageBox mail, Message message);
    public ReceiverCallBack onReceiveSmsCallback;

    public Receiver(Transform receiver, ReceiverCallBack callback)
    {
        this.receiver = receiver;
        this.onReceiveSmsCallback = callback;
    }
}
