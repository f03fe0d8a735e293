/*
 * Holds the text for three share prompts, each with an IsValid check. The two link profiles need
 * all five of their strings non-empty, while the invite profile needs only Message.
 */
using UnityEngine;

public class AskForKeyProfile : ScriptableObject {
    public string Link;
    public string LinkName;
    public string LinkCaption;
    public string LinkDescription;
    public string PicureUrl;

    /// <summary>
    /// False if any of the five strings is null or empty; a string of only whitespace still counts
    /// as filled.
    /// </summary>
    public bool IsValid {
        get {
            return  !(string.IsNullOrEmpty(Link) ||
                      string.IsNullOrEmpty(LinkName) ||
                      string.IsNullOrEmpty(LinkCaption) ||
                      string.IsNullOrEmpty(LinkDescription) ||
                      string.IsNullOrEmpty(PicureUrl)); 
        }
    }
}


public class AskForLiveProfile : ScriptableObject {
    public string Link;
    public string LinkName;
    public string LinkCaption;
    public string LinkDescription;
    public string PicureUrl;

    public bool IsValid {
        get {
            return ! (string.IsNullOrEmpty(Link) ||
                      string.IsNullOrEmpty(LinkName) ||
                      string.IsNullOrEmpty(LinkCaption) ||
                      string.IsNullOrEmpty(LinkDescription) ||
                      string.IsNullOrEmpty(PicureUrl)); 
        }
    }
}


public class InviteFriendsProfile : ScriptableObject {
    public string WindowTitle;
    public string Message;

    /// <summary>
    /// WindowTitle is not checked, so an empty title still passes.
    /// </summary>
    public bool IsValid {
        get {
            return ! string.IsNullOrEmpty(Message); 
        }
    }
}
