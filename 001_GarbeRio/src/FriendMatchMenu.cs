/*
 * Joins a friend game from a typed numeric code, showing progress and errors on a loader icon and
 * firing a state-machine event on success; a value-changed filter keeps the field to short digit
 * strings.
 */
using UnityEngine;

public class FriendMatchMenu : MonoBehaviour {

	public UITextField codeField;
	private bool processingInput=false;
	
	LoaderIcon loader;
	
	// Use this for initialization
	void Start () {
		this.codeField.AddValueChangedDelegate(CodeValueChangedDelegate);
		
		loader = LoaderIcon.Instantiate();		
		loader.Disable();
	}
	
	private void CreateGame(){
		StateMachine.Trigger(SM_EVENTS.CreateGame);
	}

	private void JoinGame(){
		
		loader.Enable();

		
		int gameCode;
		bool parse = int.TryParse(codeField.Text, out gameCode);
		
		// Empty, non-numeric, zero or negative codes are turned away before any request is sent.
		if (!parse || gameCode <=0){
			loader.SetFeedbackText( Translations.GetString(Messages.FriendCodeInvalid), false );
			loader.Disable(2.0f);
			return;
		}
		
		loader.SetFeedbackText( Translations.GetString(Messages.JoiningFriendNow), false );
		
		FriendMatch.joinCode = gameCode;
		// Passes 0 where FriendMatchHandler passes the chosen deck id.
		MessageCreator._JoinFriendGame(new DelegateResult(JoinGameReply),0,gameCode);
	
	}

	private void JoinGameReply(string error){
		if (error == null){
			StateMachine.Trigger(SM_EVENTS.JoinGame);
		}
		else {
			
			Debug.Log(error);
			
			if (error.Equals(ConnectionManager.ConnectionFailedError))
			{
				this.loader.SetFeedbackText(Translations.GetString(Messages.SyncError), false);
				this.loader.Disable(2.0f);
				return ;
			}
				
				loader.SetFeedbackText( Translations.GetString(Messages.UnableToJoinFriendGame), false );
				loader.Disable(2.0f);
				
		}
	}
	
	// Accepts anything and filters out anything other than numbers.
	private void CodeValueChangedDelegate(IUIObject obj)
	{
		
		// Writing field.Text below raises this delegate again; the flag makes that nested call
		// return at once.
		if (processingInput == true)
			return ;
		
		UITextField field = (UITextField)obj;
		
		string txt = field.Text;
		
		char[] chars = txt.ToCharArray();
		
		for (int i = chars.Length-1; i >=0 ; i--)
		{
			// Indexes are original positions, so only digits among the first five characters
			// survive: "12a345" becomes "1234".
			if (!char.IsDigit(chars[i]) || i > 4)
			{
				txt = txt.Remove(i,1);
			}
		}
		
		processingInput = true;
		
		field.Text = txt;
		
		processingInput = false;
	}
}
