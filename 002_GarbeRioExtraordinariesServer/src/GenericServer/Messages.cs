using System;
using System.Xml.Serialization;

namespace GenericServer {

/**
 * Base message class.
 */
[System.Serializable]
abstract public class Message {
    /**
     * Used to identify a command is either stale or out of order.
     */
    public int sequence;

    /// <summary>
    /// Requests keep this null result; only ReplyMessage overrides it. deserialize throws whenever
    /// this returns non-empty text.
    /// </summary>
    public virtual string getError () {
        return null;
    }
}

/**
 * Message class sent from the client to the server.
 */
[System.Serializable]
abstract public class ToServerMessage : Message {
    /**
     * Client-server session identifier.
     */
    public int sessionId = 0;

    /**
     * Class constructor.
     */
    public ToServerMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public ToServerMessage (int sessionIdP) {
        sessionId = sessionIdP;
    }
}

/**
 * Message class sent from the client to the enemy client, but it goes through
 * the server first..
 */
[System.Serializable]
abstract public class ToOpponentMessage : ToServerMessage {
    /**
     * Class constructor.
     */
    public ToOpponentMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public ToOpponentMessage (int sessionIdP) : base(sessionIdP){
    }
}

/**
 * Message class sent from the server to the client as a response.
 */
[System.Serializable]
abstract public class ReplyMessage : Message {
    /**
     * Error sent from the server if request cannot be fulfilled.
     */
    public string error = null;

    /**
     * Class contructor.
     */
    public ReplyMessage () {
    }

    /// <summary>
    /// deserialize treats null and empty alike as success.
    /// </summary>
    public override string getError () {
        return error;
    }

}

/**
 * PollMessage class.
 */
[System.Serializable]
public class PollMessage : ToServerMessage {
    /**
     * Class constructor.
     */
    public PollMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public PollMessage (int sessionIdP) : base(sessionIdP){
    }
}

/**
 * Poll reply class.
 */
[System.Serializable]
public class PollReply : ReplyMessage {
   /**
    * Class constructor.
    */
    public PollReply () {
    }
}

/**
 * Login message class.
 */
[System.Serializable]
public class LoginMessage : ToServerMessage {
    /**
     * Email for the user who is trying to log in.
     */
    public string email;
    /**
     * Password for the user who is trying to log in.
     */
    public string password;
    /**
     * Client version.
     */
    public string clientVersion;
}

/**
 * Login reply message class.
 */
[System.Serializable]
public class LoginReply : ReplyMessage {
    /**
     * The session ID created for the user.
     */
    public int newSessionId;
    /**
     * The ban expiration date and time
     **/
    public DateTime banned;
    public bool acceptEULA;
}

/**
 * Register message class.
 */
[System.Serializable]
public class RegisterMessage : ToServerMessage {
    /**
     * Email for the account to be registered.
     */
    public string email;
    /**
     * Password for the account to be registered.
     */
    public string password;

    public int platform;
}

/**
 * Register reply message class.
 */
[System.Serializable]
public class RegisterReply : ReplyMessage {
    /**
     * Newly registerd player account.
     */
    public string account;
}
/// <summary>
/// Adds userId and username to the email, password and platform inherited from RegisterMessage. XML
/// element names follow the field names.
/// </summary>
[System.Serializable]
public class SocialRegisterMessage: RegisterMessage {
    public string userId;
    public string username;
}
/**
 * Message class to login with steam or fb.
 */
[System.Serializable]
public class SocialLoginAndRegisterEmailMessage : LoginMessage {

    /// <summary>
    /// The serializer writes the enum member name, so renaming SOCIAL_PLATFORM members changes the
    /// wire text.
    /// </summary>
    public GarbeRio.Extraordinaries.Server.SOCIAL_PLATFORM providerPlatform;
    public string userId;
}

/**
 * SetUserName message class.
 **/
[System.Serializable]
public class SetUserNameMessage: ToServerMessage {
    public string newUserName;
    public string newEmail;

    /**
     * Class constructor.
     */
    public SetUserNameMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     * @param newEmailP New email
     * @param newUserNameP New user name
     */
    public SetUserNameMessage (int sessionIdP, string newUserNameP, string newEmailP) : base(sessionIdP) {
        newUserName = newUserNameP;
        newEmail = newEmailP;
    }
}

/**
 * SetUserName reply message class.
 */
[System.Serializable]
public class SetUserNameReply : ReplyMessage {
    /**
     * Class constructor.
     */
    public SetUserNameReply () {
    }
}

/**
 * SetPassword message class.
 **/
[System.Serializable]
public class SetPasswordMessage: ToServerMessage {
    /// <summary>
    /// Carries name, email and Facebook id alongside the password; the constructor sets all four.
    /// </summary>
    public string newUserName;
    public string newEmail;
    public string newPassword;
    public string newFacebookId;

    /**
     * Class constructor.
     */
    public SetPasswordMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     * @param newEmailP New email
     * @param newUserNameP New user name
     * @param newPasswordP New password
     */
    public SetPasswordMessage (int sessionIdP, string newUserNameP, string newEmailP, string newPasswordP, string newFacebookIdP) : base(sessionIdP) {
        newUserName = newUserNameP;
        newEmail = newEmailP;
        newPassword = newPasswordP;
        newFacebookId = newFacebookIdP;
    }
}

/**
 * SetPassword reply message class.
 */
[System.Serializable]
public class SetPasswordReply : ReplyMessage {
    /**
     * Class constructor.
     */
    public SetPasswordReply () {
    }
}

/**
 * Chat message class.
 */
[System.Serializable]
public class ChatMessage : ToServerMessage {
    /**
     * chatMessage
     */
    public GarbeRio.Extraordinaries.Server.ChatMessageData chatMessage;

}

/**
 * ChatReply message class.
 */
[System.Serializable]
public class ChatReply : ReplyMessage {
    /**
     * chatMessage
     */
    public GarbeRio.Extraordinaries.Server.ChatMessageData chatMessage;

}

/**
 * GetChat message class.
 */
[System.Serializable]
public class GetChatMessage : ToServerMessage {

}

/**
 * GetChatReply message class.
 */
[System.Serializable]
public class GetChatReply : ReplyMessage {
    /**
     * messages
     */
    public GarbeRio.Extraordinaries.Server.ChatMessageData[] messagess;

}


/**
 * ResendMessage Reply, tell user if he needs to resend last request
 **/
[System.Serializable]
public class ResendReply : ReplyMessage {
    /**
     * Class constructor.
     */
    public ResendReply () {
    }
}

/**
 * InvalidSessionMessage, User needs to login again
 */
[System.Serializable]
public class InvalidSessionMessage : ReplyMessage {
    /**
     * Class constructor.
     */
    public InvalidSessionMessage () {
    }
}

[System.Serializable]
public class WaitForQuickMatchMessage : ToServerMessage {
    /**
     * Class constructor.
     */
    public WaitForQuickMatchMessage () {
    }
    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public WaitForQuickMatchMessage (int sessionIdP) : base(sessionIdP){
    }

    public int deckId;
    public string clientVersion;
}

[System.Serializable]
public class WaitForQuickMatchReply : ReplyMessage {
    /**
     * maxWaitTime
     */
    public int maxWaitTime;

}

[System.Serializable]
public class CancelWaitForQuickMatch : ToServerMessage {
    /**
     * Class constructor.
     */
    public CancelWaitForQuickMatch () {
    }
    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public CancelWaitForQuickMatch (int sessionIdP) : base(sessionIdP){
    }
}

[System.Serializable]
public class CancelWaitForQuickMatchReply : ReplyMessage {

}

[System.Serializable]
public class StartGameMessage : ToOpponentMessage {
    /// <summary>
    /// Stays false unless the sender sets it.
    /// </summary>
    public bool cancelled = false;
}

/**
 * RemovedFromQuickMatchQueue message.
 */
[System.Serializable]
public class RemovedFromQuickMatchQueue : ToOpponentMessage {

}


[System.Serializable]
public class OldVersionReply : ReplyMessage{
}

[System.Serializable]
public class LogMessage : ToServerMessage {
    public string message;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, so every message keeps one beside
    /// its convenience constructors.
    /// </summary>
    public LogMessage() {}
    public LogMessage(string pMessage) {
        message = pMessage;
    }
}

[System.Serializable]
public class LogReply : ReplyMessage {

}



public class MessageDeserializer {
    /// <summary>
    /// Parses text of the form "&lt;type name&gt;&amp;&lt;xml&gt;" as written by
    /// MessageSerializer.serialize. Returns null for null or empty input, a missing type part, or a
    /// type that is not a Message. XML that does not fit the type surfaces as the serializer's
    /// exception instead.
    /// </summary>
    public static Message deserialize (string str) {
        if (str == null || str.Length == 0)
            return null;
        // Split at the first '&' only, since the type name never holds one but the XML part may.
        // For "GenericServer.PollMessage&<?xml..." the index is 25. An index of 0 means an empty
        // type name and -1 means no separator; both are rejected.
        int index = str.IndexOf('&');
        if (index < 1)
            return null;

        string[] rs = new string[2];
        rs[0] = str.Substring (0, index);
        rs[1] = str.Substring (index+1);

        // The name carries a namespace but no assembly, so Type.GetType finds it only in the
        // calling assembly or mscorlib. Message classes anywhere else come back null. The
        // IsAssignableFrom check stops any other resolvable type from being built.
        Type messageType = Type.GetType (rs[0]);
        if (messageType == null || !typeof (Message).IsAssignableFrom (messageType))
            return null;

        XmlSerializer serializer = new XmlSerializer (messageType);
        // The XML is re-encoded as UTF-8 bytes, which is why serialize rewrites the declaration to
        // utf-8. A declaration still saying utf-16 over these bytes would be rejected by the
        // reader.
        System.IO.MemoryStream ms = new System.IO.MemoryStream (
                StringToUTF8ByteArray (rs[1])
                );
        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings ();
        // Documents with a DTD are refused outright. With no resolver, the reader fetches no
        // external entities or schemas.
        settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        Message msg= (Message) serializer.Deserialize (System.Xml.XmlReader.Create (ms, settings));
        // A reply with a non-empty error never reaches the caller as a return value. It arrives as
        // MessageErrorException with the parsed message attached. Only ReplyMessage reports an
        // error, so requests always return normally.
        if (!string.IsNullOrEmpty (msg.getError ()))
            throw new MessageErrorException (msg.getError (), msg);
        return msg;
    }

   private static byte [] StringToUTF8ByteArray (string pXmlString) {
      System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
      byte[] byteArray = encoding.GetBytes(pXmlString);
      return byteArray;
   }
}

public class MessageSerializer {
    public static string serialize (Message msg) {
        // Counterpart of deserialize. The prefix is the full type name, namespace included, so
        // renaming or moving a message class changes what peers must resolve.
        XmlSerializer xs = new XmlSerializer (msg.GetType ());
        System.Text.StringBuilder sb = new System.Text.StringBuilder ();
        xs.Serialize (
            System.Xml.XmlWriter.Create (sb),
            msg
        );
        // A writer over a StringBuilder declares utf-16, so the declaration is switched to utf-8
        // to match the bytes deserialize feeds its reader.
        return msg.GetType ().ToString () + "&" + sb.ToString ().Replace("utf-16","utf-8");
    }

}
/// <summary>
/// Carries the deserialized reply, so handlers can read its other fields and not just the error
/// text.
/// </summary>
public class MessageErrorException: Exception {
    public Message msg;
    public MessageErrorException (string message, Message msg): base (message) {
        this.msg = msg;
    }
}


[System.Serializable]
public class GetFriendsMessage : ToServerMessage {
    /// <summary>
    /// Value types are always written, so an id left unset travels as -1 rather than 0. The other
    /// -1 defaults below behave the same way.
    /// </summary>
    public int userId = -1;
}

[System.Serializable]
public class GetFriendsReply : ReplyMessage {
    /// <summary>
    /// Null arrays are left out of the XML and come back null, so readers must allow null as well
    /// as empty.
    /// </summary>
    public GarbeRio.Extraordinaries.Server.FriendInformation[] friends = null;
    public GarbeRio.Extraordinaries.Server.FriendMatchData[] friendMatches = null;
}

[System.Serializable]
public class AddFriendMessage : ToServerMessage {
    public int senderId = -1;
    public string friendNameOrEmail = string.Empty;
}

[System.Serializable]
public class AddFriendReply : ReplyMessage {
    public GarbeRio.Extraordinaries.Server.FriendInformation friend;
}

[System.Serializable]
public class ConfirmFriendRequestsMessage : ToServerMessage {
    /// <summary>
    /// Defaults to Accepted when the sender sets no status.
    /// </summary>
    public GarbeRio.Extraordinaries.Server.FriendRequestStatus status = GarbeRio.Extraordinaries.Server.FriendRequestStatus.Accepted;
    public int senderId = -1;
    public int receiverId = -1;
}

[System.Serializable]
public class ConfirmFriendRequestsReply : ReplyMessage {

}

[System.Serializable]
public class RemoveFriendMessage : ToServerMessage {
    public int senderId = -1;
    public int receiverId = -1;
}

[System.Serializable]
public class RemoveFriendReply : ReplyMessage {

}

[System.Serializable]
public class FriendPollMessage : ToServerMessage {
}

[System.Serializable]
public class FriendPollReply : ReplyMessage {
    public bool shouldUpdate = false;
    public bool newMessages = false;
}

[System.Serializable]
public class GetQuestsMessage : ToServerMessage {
    public int userId = -1;

    public GetQuestsMessage () {
    }

    public GetQuestsMessage (int sessionIdP): base (sessionIdP) {
    }
}

[System.Serializable]
public class GetQuestsReply : ReplyMessage {
    public GarbeRio.Extraordinaries.Server.QuestData[] quests;
    public int minutesToNewDailies;
    public GarbeRio.Extraordinaries.Server.QuestRewardData[] unseenRewards;
}

[System.Serializable]
public class UpdateQuestProgressMessage : ToServerMessage {
    public int userId;
    public int questId;
    public int partId;
    public int progression;
    public int status;

    public UpdateQuestProgressMessage () {
    }

    public UpdateQuestProgressMessage (int sessionIdP): base (sessionIdP) {
    }
}

[System.Serializable]
public class UpdateQuestProgressReply : ReplyMessage {
    public GarbeRio.Extraordinaries.Server.QuestRewardData reward;
}

[System.Serializable]
public class GetProfileInfoMessage : ToServerMessage {
    /**
     * Class constructor.
     */
    public GetProfileInfoMessage () {
    }

    /**
     * Class constructor.
     * @param sessionIdP Client-server session identifier.
     */
    public GetProfileInfoMessage (int sessionIdP): base(sessionIdP){
    }

    public string username  = string.Empty;
    public int userId = -1;
}

[System.Serializable]
public class GetProfileInfoReply : ReplyMessage {
    public GarbeRio.Extraordinaries.Server.ProfileInformation profileInfo;
}

/// <summary>
/// Every in-match move carries the sender's current hand and both discard piles. The field names
/// match GameReplyMessage.
/// </summary>
[System.Serializable]
public abstract class GameToOpponentMessage : ToOpponentMessage {
    public GarbeRio.Extraordinaries.Server.CardData[] currentHandCards = null;
    public GarbeRio.Extraordinaries.Server.CardData[] p1DiscardCards = null;
    public GarbeRio.Extraordinaries.Server.CardData[] p2DiscardCards = null;

    public GameToOpponentMessage () {

    }

    public GameToOpponentMessage (int sessionIdP): base(sessionIdP) {

    }
}

/// <summary>
/// Holds the same three arrays as GameToOpponentMessage; null ones are omitted on the wire.
/// </summary>
[System.Serializable]
public abstract class GameReplyMessage : ReplyMessage {

    public GarbeRio.Extraordinaries.Server.CardData[] currentHandCards = null;
    public GarbeRio.Extraordinaries.Server.CardData[] p1DiscardCards = null;
    public GarbeRio.Extraordinaries.Server.CardData[] p2DiscardCards = null;

}

[System.Serializable]
public class GetUserIDMessage : ToServerMessage {
    public GetUserIDMessage () {

    }

    public GetUserIDMessage (int sessionIdP): base(sessionIdP) {

    }
}

[System.Serializable]
public class GetUserIDReply : ReplyMessage {
    public int userId;
}

}
