/*
 * Launches or locates other desktop programs by their top-level window titles and passes them
 * parameter strings through Win32 window messages. Each send method first looks for a window by
 * title, using EnumWindows callbacks that match by substring or FindWindow that matches the exact
 * title. If none is found it starts the executable, polls once a second for up to five seconds,
 * then sends a WM_COPYDATA message and may bring the window forward. Parameters travel as one
 * string of key&=value pairs joined by &:, and handleMsg parses an incoming message in that format
 * into an item. Found handles pass from callbacks to callers through static fields, which each
 * find method clears after reading.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace RENLETO
{
public class ObleMex
	{
		[DllImport("User32.dll")]
		static extern bool ShowWindow(int  hWnd, int nCmdShow);

		[DllImport("User32.dll")]
		private static extern int RegisterWindowMessage(string lpString);
        [DllImport("User32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam,ref SMSGSTRUCT lParam);
        [DllImport("User32.dll")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, ref SMSGSTRUCT lParam);
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);
        [DllImport("User32.dll")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, int lParam);
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);
		
		/// <summary>
		/// 0x004A is the Win32 WM_COPYDATA message, which the system copies across process
		/// boundaries, so lParam must point to a struct shaped like SMSGSTRUCT.
		/// </summary>
		public const int WM_STRMSG=0x004A;

		#region A handy Enum Windows function
		// A delegate type to be used as the handler routine 
		// for EnumWindows.
		protected delegate bool EnumWindowsProc( IntPtr hWnd, IntPtr lParam );
		
		[DllImport( "user32.dll", CharSet = CharSet.Unicode)]
		protected static extern int GetWindowText( IntPtr hWnd, StringBuilder strText, int maxCount );
		
		[DllImport( "user32.dll")]
		protected static extern bool EnumWindows( EnumWindowsProc enumProc, IntPtr lParam );
		
		[DllImport( "user32.dll")]
		protected static extern bool IsWindowVisible( IntPtr hWnd );
		
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		protected static extern int GetWindowTextLength(IntPtr hWnd);
		

		private string APPTitle = "";
		/// <summary>
		/// EnumWindows callback for sendAppParams: matches any top-level window, visible or not,
		/// whose title contains APPTitle, stores the handle in the static AppHWND and returns false
		/// to stop enumeration. Each titled window's text is written to the console, and a
		/// non-matching one is written a second time.
		/// </summary>
		private bool EnumTheWindowsForApp(IntPtr hWnd, IntPtr lParam) 
		{
			int length = GetWindowTextLength(hWnd);
			// The postfix increment compares the original length, then adds one slot for the
			// terminating null: a 5-character title passes 5 > 0 and gets a buffer and maxCount of
			// 6, so GetWindowText can copy all 5 characters.
			if (length++ > 0) 
			{
				StringBuilder windowTitle = new StringBuilder(length);
				GetWindowText( hWnd, windowTitle, length);
				Console.WriteLine(windowTitle.ToString());

                if (windowTitle.ToString().Contains(APPTitle)) 
				{ //found our application
					AppHWND = (int) hWnd;
					return false;
				} else 
				{
					Console.WriteLine(windowTitle.ToString());
				}
			}
			return true;
		}

		#region EnumWindows + Handler
		/// <summary>
		/// Same search for the JABBER title text, also without a visibility check; being static, it
		/// reads only the constant and writes JabberHWND.
		/// </summary>
		static bool EnumTheWindowsForJabber( IntPtr hWnd, IntPtr lParam )
		{
			int length = GetWindowTextLength(hWnd);
			if( length++ > 0 )
			{
				StringBuilder windowTitle = new StringBuilder(length);
				GetWindowText( hWnd, windowTitle, length);

                if (windowTitle.ToString().Contains(JABBER))
				{ //found our application
					JabberHWND = (int) hWnd;
					return false;
				}
			}
			return true;
		}
		#endregion

		#region EnumWindows + Handler
		static bool EnumTheWindowsForMManager( IntPtr hWnd, IntPtr lParam )
		{
			int length = GetWindowTextLength(hWnd);
			// Only visible windows qualify here, unlike the JABBER and app searches.
			if( length++ > 0 && IsWindowVisible(hWnd))
			{
				StringBuilder windowTitle = new StringBuilder(length);
				// A title containing MMANAGER that also carries the loading variant is passed
				// over, so enumeration continues until a window whose title has dropped that
				// marker appears.
				GetWindowText( hWnd, windowTitle, length);

				// Is this the window we're interested in?
				if (windowTitle.ToString().Contains(MMANAGER) &&
					!windowTitle.ToString().Contains("Media Manager (Loading)") ) { //found our application
                    MManagerHWND = (int)hWnd;
					return false;
                }
			}
			return true;
		}
		#endregion

		#region EnumWindows + Handler
		static bool EnumTheWindowsForHomeUnit( IntPtr hWnd, IntPtr lParam )
		{
			int length = GetWindowTextLength(hWnd);
			if( length++ > 0 && IsWindowVisible(hWnd))
			{
				StringBuilder windowTitle = new StringBuilder(length);
				GetWindowText( hWnd, windowTitle, length);

				// Is this the window we're interested in?
				if (windowTitle.ToString().Contains(HOMEUNIT) ) { //found our application
                    HomeUnitHWND = (int)hWnd;
					return false;
                }
			}
			return true;
		}
		#endregion


		/// <summary>
		/// EnumWindows returns false when a callback stops it early, which here means a match was
		/// stored in AppHWND; a full pass with no match returns true and the method yields 0. The
		/// static is zeroed after reading so the next search cannot return a stale handle.
		/// </summary>
		private int findAppHWND() 
		{// return an integer with the HWND value if successful, else return 0
			int retval = 0;

			if (!EnumWindows( new EnumWindowsProc(EnumTheWindowsForApp), IntPtr.Zero)) 
			{ //found our application
				retval = AppHWND;
				AppHWND = 0;//reset for next time
				return retval;
			} else 
			{
				return retval;
			}
		}

		/// <summary>
		/// Same pattern as findAppHWND, reading and clearing JabberHWND; the two methods below do
		/// the same for their own statics.
		/// </summary>
		private int findJabberHWND() 
		{// return an integer with the HWND value if successful, else return 0
			int retval = 0;

			if (!EnumWindows( new EnumWindowsProc(ObleMex.EnumTheWindowsForJabber), IntPtr.Zero)) 
			{ //found our application
				retval = JabberHWND;
				JabberHWND = 0;//reset for next time
				return retval;
			} else 
			{
				return retval;
			}
		}

		private int findMManagerHWND() 
		{// return an integer with the HWND value if successful, else return 0
			int retval = 0;

			if (!EnumWindows( new EnumWindowsProc(ObleMex.EnumTheWindowsForMManager), IntPtr.Zero)) 
			{ //found our application
				retval = MManagerHWND;
				MManagerHWND = 0;//reset for next time
				return retval;
			} else 
			{
				return retval;
			}
		}

		private int findHomeUnitHWND() 
		{// return an integer with the HWND value if successful, else return 0
			int retval = 0;

			if (!EnumWindows( new EnumWindowsProc(ObleMex.EnumTheWindowsForHomeUnit), IntPtr.Zero)) 
			{ //found our application
				retval = HomeUnitHWND;
				HomeUnitHWND = 0;//reset for next time
				return retval;
			} else 
			{
				return retval;
			}
		}

		/// <summary>
		/// Shared by all instances and written only by the callbacks; each holds a handle only
		/// between a callback's match and the find method that reads and clears it.
		/// </summary>
		private static int MManagerHWND = 0;
		private static int HomeUnitHWND = 0;
		private static int JabberHWND = 0;
		private static int AppHWND = 0;
		#endregion

        /// <summary>
        /// Laid out like the Win32 COPYDATASTRUCT: dwData is a caller-chosen tag, cbData the byte
        /// count of the data, and lpData is marshalled as a null-terminated ANSI string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SMSGSTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}

	    /// <summary>
	    /// Executable paths are built from the directory the application was loaded from.
	    /// </summary>
	    private string UPLOADMANAGERLOCATION = AppDomain.CurrentDomain.BaseDirectory + "Uploadmanager.exe";
        private string MMANAGERLOCATION = AppDomain.CurrentDomain.BaseDirectory + "MManager.exe";
		private string HOMEUNITLOCATION = AppDomain.CurrentDomain.BaseDirectory + @"\Home Unit\SOHomeUnit.exe";
		/// <summary>
		/// Title texts the searches match: UPLOADMANAGER must equal a title exactly, while the
		/// other three only need to appear within it.
		/// </summary>
		private const string UPLOADMANAGER = "MiteRen.Net Upload Manager";
		private const string MMANAGER = "Media Manager";
		private const string HOMEUNIT = "MiteRen Home Unit";
		private const string JABBER = "Cisco Jabber";

		/// <summary>
		/// If no home unit window exists, this starts the executable with the parameter string as
		/// its command-line arguments and returns true at once without messaging it. Otherwise it
		/// waits for the window, sends the same string by message and brings the window to the
		/// front; false means no window could be found.
		/// </summary>
		public bool sendHomeUnitParams(string EnterpriseUser, string EnterpriseUserID, string EnterpriseEncPass, string PatientName, string PatientId, string Webaddress, string wZoom)
		{
			bool startup = false;

			// Example: user "a" and user ID "7" give a string starting
			// EnterpriseUser&=a&:EnterpriseUserID&=7&:; a value that itself contains &: or &=
			// would be cut apart by a parser like handleMsg.
			string HomeUnitParams =  "EnterpriseUser" + "&=" + EnterpriseUser + "&:" + "EnterpriseUserID" + "&=" + EnterpriseUserID + "&:" + "PatientName" + "&="+ PatientName  + "&:" +  "PatientId" + "&=" + PatientId + "&:" + "Webaddress" + "&=" +Webaddress + "&:" +  "EnterpriseEncPass" + "&=" + EnterpriseEncPass  +"&:"  + "wZoom" + "&=" +wZoom ;


			if (findHomeUnitHWND() == 0) {//not running, need to launch it.
				var myProcess = new System.Diagnostics.Process();
				var myStartInfo = new System.Diagnostics.ProcessStartInfo();
				myStartInfo.FileName = HOMEUNITLOCATION;
				myStartInfo.Arguments = HomeUnitParams;
				myProcess.StartInfo =  myStartInfo;
				//bring it up so we can grab the hwnd it next time if we need to				
				startup = true;
				myProcess.Start();
				try 
				{
					myProcess.WaitForInputIdle(); 	
				} catch (Exception)
				{
				}
				myProcess.Dispose();
			} 

			if (!startup){
				// When the window was already found, this loop exits at once. Otherwise it retries
				// a second apart, running up to six checks and sleeping at most five seconds
				// before the final lookup below.
				int i = 0;
				while ((findHomeUnitHWND() == 0) && (i < 5)) {
					i++;
					Thread.Sleep(1000);
				}
			
				// A fresh lookup is needed because the loop discards the handle returned by its
				// successful check.
				int HomeUnit_HWND = findHomeUnitHWND();
				if  (HomeUnit_HWND == 0) { // couldn't find it, return false
					return false;
				} else 
				{ 	
					sendWindowsStringMessage(HomeUnit_HWND, 0, HomeUnitParams);
					bringAppToFront(HomeUnit_HWND);
					return true;
				}
			} else 
			{

			    return true;
			}


		}

		/// <summary>
		/// Starting the program passes no arguments, so after a launch this method still waits for
		/// the window and delivers IdType, Id, PatientName and UserID by message.
		/// </summary>
		public bool sendMManagerParams(string IDType, int ID, string PatientName, string UserID)
		{
			if (findMManagerHWND() == 0) {//not running, need to launch it.
				var myProcess = new System.Diagnostics.Process();
				var myStartInfo = new System.Diagnostics.ProcessStartInfo();
				myStartInfo.FileName = MMANAGERLOCATION;
				myProcess.StartInfo =  myStartInfo;
				//bring it up so we can grab the hwnd it next time if we need to				
				myProcess.Start();
				try 
				{
					myProcess.WaitForInputIdle(); 	
				} catch (Exception)
				{
				}
				myProcess.Dispose();
			}
		    
			int i = 0;
			while ((findMManagerHWND() == 0) && (i < 5)) {
				i++;
				Thread.Sleep(1000);
			}
			
			int MManager_HWND = findMManagerHWND();
			if  (MManager_HWND == 0) { // couldn't find it, return false
				return false;
			} else 
			{ 												
				// ID is an int formatted by string concatenation, e.g. ID 42 gives Id&=42.
				string paramMMan = "IdType" + "&=" +IDType + "&:" + "Id" + "&=" + ID  + "&:" + "PatientName" + "&=" + PatientName + "&:" + "UserID" + "&=" + UserID;
				sendWindowsStringMessage(MManager_HWND, 0, paramMMan);
				bringAppToFront(MManager_HWND);
				return true;
			}
		}

		/// <summary>
		/// The title text and executable path come from the caller. APPTitle is stored on this
		/// instance for the instance callback, and AppHWND is zeroed first because it is static and
		/// shared.
		/// </summary>
		public bool sendAppParams(string appFullPath, string appTitle, string appParams, bool bringToFront)
		{
			APPTitle = appTitle;
			AppHWND = 0;
			if (findAppHWND() == 0) {//not running, need to launch it.
				var myProcess = new System.Diagnostics.Process();
				var myStartInfo = new System.Diagnostics.ProcessStartInfo();
				myStartInfo.FileName = appFullPath;
				myProcess.StartInfo =  myStartInfo;
				//bring it up so we can grab the hwnd it next time if we need to				
				myProcess.Start();
				try 
				{
					myProcess.WaitForInputIdle(); 	
				} catch (Exception)
				{
				}
				myProcess.Dispose();
			}
		    
			int i = 0;
			while ((findAppHWND() == 0) && (i < 5)) {
				i++;
				Thread.Sleep(1000);
			}
			
			int app_HWND = findAppHWND();
			if  (app_HWND == 0) { // couldn't find it, return false
				return false;
			} else 
			{ 												
				// A null or empty appParams sends no message, so the app is only located or
				// started.
				if (appParams != null && appParams.Length > 0)
				{
					sendWindowsStringMessage(app_HWND, 0, appParams);
				}
				if (bringToFront)
				{
					// 9 is the Win32 SW_RESTORE command, which restores a minimised window before
					// SetForegroundWindow asks to activate it.
					ShowWindow(app_HWND,9);  

					bringAppToFront(app_HWND);
				}
				return true;
			}
		}
		/// <summary>
		/// Starts the program at jabberLocation when no window containing the JABBER text exists,
		/// waits for one, then restores and raises it; no parameters are sent.
		/// </summary>
		public bool sendJabberParams(string jabberLocation)
		{
			if (findJabberHWND() == 0) {//not running, need to launch it.
				var myProcess = new System.Diagnostics.Process();
				var myStartInfo = new System.Diagnostics.ProcessStartInfo();
				myStartInfo.FileName = jabberLocation;
				myProcess.StartInfo =  myStartInfo;
				//bring it up so we can grab the hwnd it next time if we need to				
				myProcess.Start();
				try 
				{
					myProcess.WaitForInputIdle(); 	
				} catch (Exception)
				{
				}
				myProcess.Dispose();
			}
		    
			int i = 0;
			while ((findJabberHWND() == 0) && (i < 5)) {
				i++;
				Thread.Sleep(1000);
			}
			
			int app_HWND = findJabberHWND();
			if  (app_HWND == 0) { // couldn't find it, return false
				return false;
			} else 
			{ 												
				ShowWindow(app_HWND,9);  
				bringAppToFront(app_HWND);
				return true;
			}
		}


        /// <summary>
        /// Filled by handleMsg from one message; any key absent from the message leaves its field
        /// at the default, null or 0. Complete is the only marker that a string message was parsed.
        /// </summary>
        public struct item{
			public string IDType;
			public int ID;
			public string Location;
			public string PatientName;
			public bool Complete;
			public string Tags;
			public string Notes;
			public string Description;
			public int UserID;
			public string UploadType;
			public string FTPAddress;
			public string FTPPort;
			public string FTPProtocol;
			public string FTPUsername;
			public string FTPHome;
			public string FTPSHome;
			public string SFTPHome;
			public string SFTPPPK;
			public string FTPPassword;
			public string SFTPPPKPassword;
			public string FTPEnableSSL;
		}
		item currentItem = new item();
		/// <summary>
		/// Only WM_STRMSG messages are parsed; any other message returns a default item with
		/// Complete false. GetLParam copies the struct that lParam points to into managed memory,
		/// reading lpData as ANSI text.
		/// </summary>
		public item handleMsg(ref Message m)
		{
			item i = new item();
				switch (m.Msg) 
				{
					default:
						break;
					case WM_STRMSG:
					{
						SMSGSTRUCT s = (SMSGSTRUCT)m.GetLParam(typeof(SMSGSTRUCT));

						// Example: "id&=5&:notes&=hi" splits into "id&=5" and "notes&=hi", and
						// each is then split on &= into key and value. Only the second piece is
						// taken, so a value that itself contains &= is cut at that point.
						string[] sArray = s.lpData.Split(new string[1]{"&:"}, StringSplitOptions.RemoveEmptyEntries);
						string protocol;
						foreach (string str in sArray)
						{
							// With RemoveEmptyEntries, a pair with an empty value such as
							// "notes&=" splits to one element. It is skipped, so its field stays
							// unset.
							if (str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries).Length < 2) continue;
							string key = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[0];
							// Keys are compared in lower case, so queueFile's mixed-case keys such
							// as FTPAddress and Description match; unknown keys are ignored and a
							// repeated key keeps its last value.
							switch (key.ToLower())
							{
								case "idtype":
									i.IDType = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "id":
									// Int32.Parse throws on a value that is not an integer, and
									// nothing here catches it, so the exception leaves handleMsg.
									i.ID = Int32.Parse(str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1]);
								break;
								case "filelocation":
									i.Location = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "patientname":
									i.PatientName = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "keywords":
									i.Tags = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "notes":
									i.Notes = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "description":
									i.Description = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
							break;
								case "userid":
									i.UserID = Int32.Parse(str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1]);
								break;
								case "uploadtype":
									i.UploadType = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpaddress":
									i.FTPAddress = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpport":
									i.FTPPort = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpusername":
									i.FTPUsername = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpprotocol":
									protocol = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
									if (!string.IsNullOrEmpty(protocol))
									{
										i.FTPProtocol = protocol;
									}
								break;
								case "ftphome":
									i.FTPHome = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpshome":
									i.FTPSHome = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "sftphome":
									i.SFTPHome = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "sftpppk":
									i.SFTPPPK = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftppassword":
									i.FTPPassword = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
							break;
								case "sftpppkpassword":
									i.SFTPPPKPassword = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
								case "ftpenablessl":
									i.FTPEnableSSL = str.Split(new string[1]{"&="}, StringSplitOptions.RemoveEmptyEntries)[1];
								break;
							}
						}
						// Set for every string message, even one in which no pair was recognised.
						i.Complete = true;
					}
						break;
					
				} //end switch
			return i;
		}

		//this is the function which will call the target function
		public bool queueFile(string FileLocation, string IDType, int ID, string PatientName,
						string Keywords, string Notes, string Description, string UserID, 
						string UploadType, string FTPAddress, string FTPPort, 
						string FTPUsername, string FTPProtocol, string FTPHome, string SFTPHome, string SFTPPPK, 
						string FTPPassword, string SFTPPPKPassword, string FTPSHome, string FTPEnableSSL)
		{
			
			// Starts a new upload manager process on every call without first looking for an
			// existing window. It then waits until the process is idle; an exception from
			// WaitForInputIdle, such as for a process with no message loop, is swallowed.
			var myProcess = new System.Diagnostics.Process();
			var myStartInfo = new System.Diagnostics.ProcessStartInfo();
			myStartInfo.FileName = UPLOADMANAGERLOCATION;
			myProcess.StartInfo =  myStartInfo;
			//bring it up so we can grab the hwnd it next time if we need to				
			myProcess.Start();
			try 
			{
				myProcess.WaitForInputIdle(); 	
			} catch (Exception)
			{
			}
			myProcess.Dispose();
			

			int i = 0;
            // getWindowId passes a null class name, so FindWindow matches any window class, but
            // the title must equal UPLOADMANAGER exactly.
            while ((getWindowId(null, UPLOADMANAGER) == 0) && (i < 5))
			{
				i++;
				Thread.Sleep(1000);
			}
			
			int UPLOADMANAGER_HWND = getWindowId(null, UPLOADMANAGER);
			if  (UPLOADMANAGER_HWND == 0) { // couldn't find it, return false
				return false;
			} else 
			{
				// The four base keys are always sent. Other pairs are appended only when the
				// argument is not "", and a null argument is not "", so it is appended with
				// nothing after &=.
				string uploadParams = "idtype" + "&=" + IDType + "&:" + "id" + "&=" + ID + "&:" + "patientname" + "&=" + PatientName  + "&:" + "userid" + "&=" + UserID;
				if (FileLocation != ""){ uploadParams = uploadParams + "&:filelocation&=" + FileLocation;}
				if (Keywords != ""){ uploadParams = uploadParams + "&:keywords&=" + Keywords;}
				if (Notes != "") { uploadParams = uploadParams + "&:notes&=" + Notes; }
				if (Description != "") { uploadParams = uploadParams + "&:Description&=" + Description; }
				// A null or empty UploadType falls back to the value SONET.
				if (System.String.IsNullOrEmpty(UploadType)) { uploadParams = uploadParams + "&:uploadtype&=SONET"; }else{uploadParams = uploadParams + "&:uploadtype&=" + UploadType; }
				if (FTPAddress != "") { uploadParams = uploadParams + "&:FTPAddress&=" + FTPAddress; }
				if (FTPPort != "") { uploadParams = uploadParams + "&:FTPPort&=" + FTPPort; }
				if (FTPUsername != "") { uploadParams = uploadParams + "&:FTPUsername&=" + FTPUsername; }
				if (FTPProtocol != "") { uploadParams = uploadParams + "&:FTPProtocol&=" + FTPProtocol; }
				if (FTPHome != "") { uploadParams = uploadParams + "&:FTPHome&=" + FTPHome; }
				if (SFTPHome != "") { uploadParams = uploadParams + "&:SFTPHome&=" + SFTPHome; }
				if (SFTPPPK != "") { uploadParams = uploadParams + "&:SFTPPPK&=" + SFTPPPK; }
				if (FTPPassword != "") { uploadParams = uploadParams + "&:FTPPassword&=" + FTPPassword; }
				if (SFTPPPKPassword != "") { uploadParams = uploadParams + "&:SFTPPPKPassword&=" + SFTPPPKPassword; }
				if (FTPSHome != "") { uploadParams = uploadParams + "&:FTPSHome&=" + FTPSHome; }
				if (FTPEnableSSL != "") { uploadParams = uploadParams + "&:FTPEnableSSL&=" + FTPEnableSSL; }
				// Unlike the other send methods, this one does not bring the upload manager to the
				// front.
				sendWindowsStringMessage(UPLOADMANAGER_HWND, 0, uploadParams);
				return true;
			}
			
		}		

		/// <summary>
		/// The system may refuse to change the foreground window, in which case this returns false.
		/// </summary>
		public bool bringAppToFront(int hWnd)
		{
			return SetForegroundWindow(hWnd);
		}

		private int sendWindowsStringMessage(int hWnd, int wParam, string msg)
		{
			SMSGSTRUCT s;
			int Ret_Code = 0;
			// A handle of zero or below is skipped, and 0 is returned without any call.
			if (hWnd > 0) 
			{
				byte[] sarr = System.Text.Encoding.Default.GetBytes(msg);
				int len = sarr.Length;
				s.dwData = (IntPtr)100;
				s.lpData = msg;
				// cbData counts the bytes under the system's default ANSI code page plus one for
				// the null that LPStr marshalling appends, e.g. "id&=5" is 5 bytes so cbData is 6.
				// dwData is a fixed tag that handleMsg does not read.
				s.cbData = len+1;
				// SendMessage blocks until the target window handles the message, so the
				// marshalled copy stays valid for the whole call; the result is whatever the
				// target's window procedure returns.
				Ret_Code = SendMessage(hWnd, WM_STRMSG, wParam, ref s);
			}
			return Ret_Code;
		}
		
		/// <summary>
		/// Sends a plain numeric message, with the same guard against non-positive handles.
		/// </summary>
		private int sendWindowsMessage(int hWnd, int Msg, int wParam, int lParam)
		{
			int Ret_Code = 0;
			if (hWnd > 0) 
			{
				Ret_Code = SendMessage(hWnd, Msg, wParam, lParam);
			}
			return Ret_Code;
		}

		/// <summary>
		/// Returns 0 when FindWindow finds no matching window.
		/// </summary>
		public int getWindowId(string className, string windowName)
		{
			return FindWindow(className, windowName);
		}

	}//end class ObleMex
} //end namespace
