using JsonFx.Json;

public static class ExtensionAlertPopupViewControllerMessages {
		//! Show a popup with single button, reading the text from the messages json
		//! \param key - tje alert key - must be in messages.json
		//! \param localTitle - used the title of none was found in the messages.json
		//! \param localSubTitle - used the sub title of none was found in the messages.json
		//! \param localMessages - used the message of none was found in the messages.json
		//! \param callback - called after the user presses ok 
		//! \param args - used to build the message
	public static void ShowWithMessages(this AlertPopupViewController alert,
	                                       string key,
	                                       string localTitle,
	                                       string localSubTitle,
	                                      string localMessages,
	                                       AlertPopupViewController.AlertPopupButtonDelegate callback,
	                                       params object[] args) {
		
		// The local text is formatted first, which means its placeholders must match args even
		// when a downloaded message replaces it.
		string showMessages = string.Format( localMessages,args);
		string showTitle = localTitle;
		string showSubTitle = localSubTitle;
		
		MessagesInfoDTO dto = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(
			(MessagesInfoDTO m) => m.Key == key);
		
		// A downloaded entry replaces all three texts together, including a null or empty title
		// from that entry.
		if(dto!=null)
		{
			// Extra args are ignored by string.Format, but a placeholder index beyond args throws
			// FormatException.
			showMessages = string.Format( dto.Messages,args);
			showTitle = dto.AlertTitle;
			showSubTitle = dto.AlertSubTitle;
		}


		alert.Show(showTitle,showSubTitle,showMessages,callback);

	}


	//! Show a popup with two buttons, reading the text from the messages json
	//! \param key - tje alert key - must be in messages.json
	//! \param localTitle - used the title of none was found in the messages.json
	//! \param localSubTitle - used the sub title of none was found in the messages.json
	//! \param localMessages - used the message of none was found in the messages.json
	//! \param OKCallback - called after the user presses ok 
	//! \param CancelCallback - called after the user presses cancel
	//! \param args - used to build the message
		public static void ShowWithMessages(this ConfirmPopupViewController confirm,
		                              string key,
		                              string localTitle,
		                              string localSubTitle,
		                              string localMessages,
		                              ConfirmPopupViewController.ConfirmPopupButtonDelegate OKCallback,
		                              ConfirmPopupViewController.ConfirmPopupButtonDelegate CancelCallback,
		                              params object[] args) {
		
		// Same fallback rule as the single-button version: the downloaded text replaces all three
		// fields, or none of them.
		string showMessages = string.Format( localMessages,args);
		string showTitle = localTitle;
		string showSubTitle = localSubTitle;
		
		MessagesInfoDTO dto = Singleton<GameParameters>.Instance.GameInfo.Messages.Find(
		(MessagesInfoDTO m) => m.Key == key);
		
		if(dto!=null)
		{
				showMessages = string.Format( dto.Messages,args);
				showTitle = dto.AlertTitle;
				showSubTitle = dto.AlertSubTitle;
		}



		confirm.Show(showTitle,showSubTitle,showMessages,OKCallback,CancelCallback);


	}
}
