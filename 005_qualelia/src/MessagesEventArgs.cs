/*
 * Event data carrying a list of messages, stored as given.
 */
using System;
using System.Collections;

[Serializable]
public class MessagesEventArgs : EventArgs
{
  public ArrayList messages;

  public MessagesEventArgs(ArrayList messages)
  {
    this.messages=messages;
  }

}
