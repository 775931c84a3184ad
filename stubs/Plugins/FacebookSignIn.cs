// Stand-in for the Facebook sign-in: no Facebook is reached; the sign-in gives the user id (and e-mail) it is set to.
public static class FacebookSignIn
{
    // Null: the user cancels the sign-in.
    public static string UserId;
    public static string Email;

    public static string SignIn() { return UserId; }
}
