using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------------------------------
//
// Class dalvevikChatChannel
//
public class dalvevikChatChannel
{
    //-----------------------------------------------------------------
    //
    // Class Variables
    //
    private dalvevikChat.ChannelType channelType;
    public int unReadMessages;

    // Messages
    private List<dalvevikChatMessage> messages;
    private int maxMessages = 25;

    //-----------------------------------------------------------------
    // Constructor
    //
    public dalvevikChatChannel(dalvevikChat.ChannelType channelType)
    {
        this.channelType = channelType;
        Clear();
    }

    //-----------------------------------------------------------------
    // GetMessages
    //
    public List<dalvevikChatMessage> GetMessages(bool clearUnRead)
    {
        if (clearUnRead == true)
        {
            this.unReadMessages = 0;
        }

        return this.messages;
    }

    //-----------------------------------------------------------------
    // AddMessage
    //
    public void AddMessage(dalvevikChatMessage msg)
    {
        if (MessageExists(msg) == true)
        {
            return;
        }

        this.messages.Add(msg);
        
        this.unReadMessages += 1;

        if (this.messages.Count > this.maxMessages)
        {
            this.messages.RemoveAt(0);
        }

        if (this.unReadMessages > this.messages.Count)
        {
            this.unReadMessages = this.messages.Count;
        }
    }

    //-----------------------------------------------------------------
    // MessageExists
    //
    public bool MessageExists(dalvevikChatMessage msg)
    {
        if (msg.chatMsgID == string.Empty)
        {
            return false;
        }

        foreach (dalvevikChatMessage m in this.messages)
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
        this.messages = new List<dalvevikChatMessage>();
        for (int i = 0; i < this.maxMessages; i++)
        {
            this.messages.Add(new dalvevikChatMessage(string.Empty));
        }
    }
}
