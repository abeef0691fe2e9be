using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------------------------------
//
// Class ctgChatChannel
//
public class ctgChatChannel
{
    //-----------------------------------------------------------------
    //
    // Class Variables
    //
    private ctgChat.ChannelType channelType;
    public int unReadMessages;

    // Messages
    private List<ctgChatMessage> messages;
    private int maxMessages = 25;

    //-----------------------------------------------------------------
    // Constructor
    //
    public ctgChatChannel(ctgChat.ChannelType channelType)
    {
        this.channelType = channelType;
        // Clear fills the list with maxMessages blank placeholders, so the list starts full and
        // each real message pushes out the oldest entry.
        Clear();
    }

    //-----------------------------------------------------------------
    // GetMessages
    //
    public List<ctgChatMessage> GetMessages(bool clearUnRead)
    {
        if (clearUnRead == true)
        {
            this.unReadMessages = 0;
        }

        // This is the live list, not a copy, so later AddMessage calls show up in it.
        return this.messages;
    }

    //-----------------------------------------------------------------
    // AddMessage
    //
    public void AddMessage(ctgChatMessage msg)
    {
        if (MessageExists(msg) == true)
        {
            return;
        }

        this.messages.Add(msg);
        
        this.unReadMessages += 1;

        if (this.messages.Count > this.maxMessages)
        {
            // Keeps the list at maxMessages entries by dropping the oldest, at index 0.
            this.messages.RemoveAt(0);
        }

        // Unread count never exceeds the entries held; after 30 adds it would be 30, but only 25
        // remain.
        if (this.unReadMessages > this.messages.Count)
        {
            this.unReadMessages = this.messages.Count;
        }
    }

    //-----------------------------------------------------------------
    // MessageExists
    //
    public bool MessageExists(ctgChatMessage msg)
    {
        // A message without an ID never counts as a duplicate, and it never matches the blank
        // placeholders.
        if (msg.chatMsgID == string.Empty)
        {
            return false;
        }

        foreach (ctgChatMessage m in this.messages)
        {
            if (m.chatMsgID == msg.chatMsgID)
            {
                return true;
            }
        }

        return false;
    }

    //-----------------------------------------------------------------
    // Clear
    //
    public void Clear()
    {
        this.messages = new List<ctgChatMessage>();
        for (int i = 0; i < this.maxMessages; i++)
        {
            this.messages.Add(new ctgChatMessage(string.Empty));
        }
    }
}
