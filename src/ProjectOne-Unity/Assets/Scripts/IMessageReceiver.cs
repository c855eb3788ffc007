/*
 * Receiver that holds an integer ID and handles incoming MDMessage objects.
 */
using UnityEngine;

public interface IMessageReceiver
{
    void setID(int id);
    int getID();
    void onMessageReceived(MDMessage message);
}
