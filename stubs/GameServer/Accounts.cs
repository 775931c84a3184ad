// Stand-in for the game's server: accounts (e-mail or user name, the MD5 hex of the password, a
// Facebook id), log in, register, account settings.
using System;
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public class Account
    {
        public int UserId;
        public string Email;
        public string UserName;
        public string PasswordHash;
        public string FacebookId;
        public DateTime Created;
        public DateTime Banned;
        public int Influence;
    }

    public const string WrongLoginError = "Wrong account name or password";
    public const string AccountExistsError = "Account already exists";
    public const string BannedError = "Account is banned!";

    readonly List<Account> accounts = new List<Account>();

    // The lowest client version let in (null: any); an older one gets OldVersionReply.
    public string MinClientVersion;

    Account Find(string emailOrName)
    {
        if (string.IsNullOrEmpty(emailOrName)) return null;
        return accounts.FirstOrDefault(a => string.Equals(a.Email, emailOrName, StringComparison.OrdinalIgnoreCase)
            || string.Equals(a.UserName, emailOrName, StringComparison.OrdinalIgnoreCase));
    }

    Account FindFacebook(string facebookId)
    {
        if (string.IsNullOrEmpty(facebookId)) return null;
        return accounts.FirstOrDefault(a => a.FacebookId == facebookId);
    }

    Account NewAccount(string emailOrName, string passwordHash, string facebookId)
    {
        var account = new Account { UserId = accounts.Count + 1, PasswordHash = passwordHash, FacebookId = facebookId, Created = DateTime.UtcNow };
        if (emailOrName != null && emailOrName.Contains("@")) account.Email = emailOrName;
        else account.UserName = emailOrName;
        accounts.Add(account);
        return account;
    }

    // Bans an account until that date (the operators' part of a real server).
    public void Ban(string emailOrName, DateTime until)
    {
        lock (gate) Find(emailOrName).Banned = until;
    }

    bool OldVersion(string clientVersion)
    {
        if (MinClientVersion == null) return false;
        if (clientVersion == null) return true;
        Version have, need;
        if (!Version.TryParse(clientVersion, out have) || !Version.TryParse(MinClientVersion, out need)) return true;
        return have < need;
    }

    Message LoggedIn(Account account)
    {
        if (account.Banned > DateTime.UtcNow)
        {
            var refused = Refuse<LoginReply>(BannedError);
            refused.banned = account.Banned;
            return refused;
        }
        return new LoginReply { newSessionId = NewSession(account), acceptEULA = true };
    }

    Message Answer(LoginMessage msg)
    {
        if (OldVersion(msg.clientVersion)) return new OldVersionReply();
        Account account = Find(msg.email);
        if (account == null || account.PasswordHash == null || !string.Equals(account.PasswordHash, msg.password, StringComparison.OrdinalIgnoreCase))
            return Refuse<LoginReply>(WrongLoginError);
        return LoggedIn(account);
    }

    // Logs in the account of that Facebook id; a new id gets a new account (or is added to the one of that e-mail).
    Message Answer(SocialLoginAndRegisterEmailMessage msg)
    {
        if (OldVersion(msg.clientVersion)) return new OldVersionReply();
        Account account = FindFacebook(msg.userId);
        if (account == null)
        {
            if (string.IsNullOrEmpty(msg.userId)) return Refuse<LoginReply>(WrongLoginError);
            account = Find(msg.email);
            if (account == null) account = NewAccount(msg.email, null, msg.userId);
            else account.FacebookId = msg.userId;
        }
        return LoggedIn(account);
    }

    Message Answer(RegisterMessage msg)
    {
        if (string.IsNullOrEmpty(msg.email) || string.IsNullOrEmpty(msg.password)) return Refuse<RegisterReply>(WrongLoginError);
        if (Find(msg.email) != null) return Refuse<RegisterReply>(AccountExistsError);
        return new RegisterReply { account = NewAccount(msg.email, msg.password, null).Email ?? msg.email };
    }

    Message Answer(SocialRegisterMessage msg)
    {
        if (string.IsNullOrEmpty(msg.userId)) return Refuse<RegisterReply>(WrongLoginError);
        if (FindFacebook(msg.userId) != null || Find(msg.email) != null) return Refuse<RegisterReply>(AccountExistsError);
        Account account = NewAccount(msg.email, null, msg.userId);
        if (!string.IsNullOrEmpty(msg.username)) account.UserName = msg.username;
        return new RegisterReply { account = msg.email ?? msg.userId };
    }

    // A name or e-mail another account holds is refused.
    string Rename(Account account, string newUserName, string newEmail)
    {
        Account other;
        if (!string.IsNullOrEmpty(newUserName) && (other = Find(newUserName)) != null && other != account) return AccountExistsError;
        if (!string.IsNullOrEmpty(newEmail) && (other = Find(newEmail)) != null && other != account) return AccountExistsError;
        if (!string.IsNullOrEmpty(newUserName)) account.UserName = newUserName;
        if (!string.IsNullOrEmpty(newEmail)) account.Email = newEmail;
        return null;
    }

    Message Answer(SetUserNameMessage msg, Account account)
    {
        return new SetUserNameReply { error = Rename(account, msg.newUserName, msg.newEmail) };
    }

    Message Answer(SetPasswordMessage msg, Account account)
    {
        string error = Rename(account, msg.newUserName, msg.newEmail);
        if (error != null) return Refuse<SetPasswordReply>(error);
        if (!string.IsNullOrEmpty(msg.newPassword)) account.PasswordHash = msg.newPassword;
        if (!string.IsNullOrEmpty(msg.newFacebookId)) account.FacebookId = msg.newFacebookId;
        return new SetPasswordReply();
    }

    Message Answer(SetFacebookIdMessage msg, Account account)
    {
        Account other = FindFacebook(msg.userId);
        if (other != null && other != account) return Refuse<SetFacebookIdReply>(AccountExistsError);
        account.FacebookId = msg.userId;
        if (!string.IsNullOrEmpty(msg.email) && string.IsNullOrEmpty(account.Email)) account.Email = msg.email;
        return new SetFacebookIdReply();
    }

    Message Answer(RemoveFacebookIdMessage msg, Account account)
    {
        account.FacebookId = null;
        return new RemoveFacebookIdReply();
    }

    Message Answer(GetUserInformation msg, Account account)
    {
        return new GetUserInformationReply { idUser = account.UserId, email = account.Email, username = account.UserName, referralCode = ReferralCodeOf(account.UserId), influence = account.Influence, SPexperience = ProgressOf(account).Experience, rewardCards = new List<RewardCards>() };
    }

    Message Answer(GetUserIDMessage msg, Account account)
    {
        return new GetUserIDReply { userId = account.UserId };
    }

    // The account's age in days, as the main menu reads it.
    Message Answer(GetAccountCreatedMessage msg, Account account)
    {
        return new GetAccountCreatedReply { accountCreated = (int)(DateTime.UtcNow - account.Created).TotalDays };
    }

    // The Facebook id of an account (the operators' view).
    public string FacebookIdOf(string emailOrName)
    {
        lock (gate) return Find(emailOrName).FacebookId;
    }
}
