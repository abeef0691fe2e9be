/*
 * Loads a JSON event script that describes output devices, input triggers and actions, and runs
 * actions against DMX fixtures or Hue lights. FromJSONString builds a ctgEventDocument and writes
 * progress and each caught exception to a text log. A bad entry is skipped and parsing continues.
 * ctgEventTrigger.Evaluate decides whether a tag and message, as split out by ParseInput, match a
 * trigger. ctgEventSystemHandler runs an action's commands on its own thread: pauses, process
 * launches, fixed colors and timed fades. It sends each color either to DMX channels or as a Hue
 * state request. ctgEventCommand turns hex color strings into four-byte arrays and converts RGB
 * into the hue, saturation and brightness values used in Hue request bodies.
 */
using System.Collections.Generic;

namespace selveNix
{
	public class ctgEventDocument
	{
		public Dictionary<string, ctgEventDevice>		deviceList;
		public Dictionary<string, ctgEventTrigger>		triggerList;
		public Dictionary<string, ctgEventAction>		actionList;
		/// <summary>
		/// Base URL prefix taken from a device entry that has a "hueapi" key. SetHUEColor appends
		/// the device address and "/state" to it.
		/// </summary>
		public string					hueapi				= string.Empty;

		public ctgEventDocument()
		{
			Init ();
		}
		
		/// <summary>
		/// Returns null only for an empty string. Otherwise it returns a document even when parsing
		/// stopped partway, and the log records what was added and which exceptions occurred.
		/// </summary>
		public static ctgEventDocument FromJSONString(string json, out string log)
		{
			log 			= string.Empty;
			
			log = log + "Parsing event system script\n";
			
			if (json == string.Empty)
			{
				return null;
			}
			
			ctgEventDocument retVal = new ctgEventDocument();
			
			try
			{
				Dictionary<string,object> jsonDict = ctgGlobalVariables.GetDictionaryFromJson(json);
				
				List<object> devices								= GetList(jsonDict, "devices");
				
				if (devices == null)
				{
					log = log + "Did not find 'devices'\n";
				}
				else
				{
					log = log + "Parsing devices ("+devices.Count.ToString()+" found).\n";
					foreach(object o in devices)
					{
						try
						{
							Dictionary<string,object> deviceDict			= ctgGlobalVariables.GetDictionaryFromJsonObject(o);
							
							string hueapi							= GetString(deviceDict, "hueapi");
							// An entry with "hueapi" only sets the document's Hue base and is not
							// stored as a device.
							if (hueapi != string.Empty)
							{
								retVal.hueapi 						= hueapi;
							}
							else
							{
								ctgEventDevice device				= new ctgEventDevice();
							
								// Ids are lowercased here, and GetDevice lowercases its argument,
								// so device lookups ignore case.
								device.id							= GetString(deviceDict, "id").ToLower();
								device.type							= GetString(deviceDict, "type").ToLower();
								device.address						= GetString(deviceDict, "address");
								device.config						= GetString(deviceDict, "config").ToLower();
								device.ParseConfig();
							
								log = log + "Adding device '"+device.id+"'\n";
								
								// A duplicate id makes Add throw. The per-entry catch logs it and
								// keeps the first device.
								retVal.deviceList.Add(device.id, device);
								
								if (device.type == "dmx")
								{
									// InitDMX returns early once DMX output is enabled, so further
									// DMX devices do not start it again.
									InitDMX();
								}
							}
						}
						catch (System.Exception ex)
						{
							log = log+ex.ToString()+"\n";
						}
					}
				}
				
				List<object> triggers									= GetList(jsonDict, "triggers");
				
				if (triggers == null)
				{
					log = log + "Did not find 'triggers'\n";
				}
				else
				{
					log = log + "Parsing triggers ("+triggers.Count.ToString()+" found).\n";
					
					for (int j = 0; j < triggers.Count; j++)
					{
						try
						{
							object o										= triggers[j];
							Dictionary<string,object> triggerDict			= ctgGlobalVariables.GetDictionaryFromJsonObject(o);
							
							ctgEventTrigger trigger							= new ctgEventTrigger();
						
							trigger.id										= GetString(triggerDict, "id").ToLower();
							if (trigger.id == string.Empty)
							{
								// A trigger without an id is named by its position in the list.
								// For example, the third entry becomes "trigger2".
								trigger.id									= "trigger"+j.ToString();
							}
						
							trigger.tag										= GetString(triggerDict, "tag").ToLower();	
							trigger.msg										= GetString(triggerDict, "msg").ToLower();
							trigger.action									= GetString(triggerDict, "action").ToLower();
							trigger.state									= GetString(triggerDict, "state").ToLower();							
							
						
							// A state trigger always uses "state" as its message prefix, replacing
							// any "msg" given in the config.
							if (trigger.state != string.Empty)
							{
								trigger.msg = "state";
							}
							
							// The bounds default to the full int range, so a state trigger without
							// them accepts any parsed value.
							trigger.valueLow								= GetInt(triggerDict, "valuelow", int.MinValue);
							trigger.valueHigh								= GetInt(triggerDict, "valuehigh", int.MaxValue);
						
							log = log + "Adding trigger '"+trigger.id+"'\n";
						
							retVal.triggerList.Add(trigger.id, trigger);
						}
						catch (System.Exception ex)
						{
							log = log+ex.ToString()+"\n";
						}
					}
				}
				
				List<object> actions								= GetList(jsonDict, "actions");
				
				if (actions == null)
				{
					log = log + "Did not find 'actions'\n";
				}
				else
				{
					log = log + "Parsing actions ("+actions.Count.ToString()+" found).\n";
				
					foreach(object o in actions)
					{
						try
						{	
							Dictionary<string,object> actionDict		= ctgGlobalVariables.GetDictionaryFromJsonObject(o);
							
							ctgEventAction action						= new ctgEventAction();
							
							action.id									= GetString(actionDict, "id").ToLower();
							
							log = log + "Parsing commands for action '"+action.id+"'\n";
							
							List<object> commands						= GetList(actionDict, "commands");
						
							// When "commands" is missing, GetList returns null, Count throws, and
							// the per-action catch logs the exception and leaves that action out.
							for (int i = 0; i < commands.Count; i++)
							{
								Dictionary<string,object> command	= ctgGlobalVariables.GetDictionaryFromJsonObject(commands[i]);
							
								ctgEventCommand aCommand 			= new ctgEventCommand();
								
								aCommand.what    					= GetString(command, "what").ToLower();
								aCommand.text						= GetString(command, "text");
								aCommand.colorStart					= GetString(command, "colorstart").ToLower();
								aCommand.colorEnd					= GetString(command, "colorend").ToLower();
								aCommand.color						= GetString(command, "color").ToLower();
								// Time is in milliseconds. It is the sleep length for "pause" and
								// the duration of a fade.
								aCommand.time						= GetInt(command, "time", 0);
								aCommand.wait						= GetBool(command, "wait");

								// Must run after the three color strings are set, because it
								// converts exactly those strings into byte arrays.
								aCommand.ParseColors();
								
								action.commandList.Add(aCommand);
								
								log = log + "Adding command '"+(i+1).ToString()+"'\n";
							}
							
							log = log + "Adding action '"+action.id+"'\n";
							
							retVal.actionList.Add(action.id, action);
						}
						catch (System.Exception ex)
						{
							log  = log + ex.ToString()+"\n";
						}
					}
				}

				log = log + "Complete!\n";
			}
			catch (System.Exception ex)
			{
				log = log + ex.ToString();
			}
			
			return retVal;
		}
		
		//#########################################################
		private static void InitDMX()
		{
			// Starts DMX output at most once. It skips the start on platforms other than PC and
			// ignores any failure while starting.
			if (OpenDMX.enabled)
			{
				return;
			}
			
			if (!ctgGlobalVariables.IsPC())
			{
				return;
			}
			
			try
			{
				OpenDMX.start();
			}
			catch{}
		}
		
		//#########################################################
		public ctgEventAction GetAction(string action)
		{
			// The lookup key is lowercased to match the lowercased action ids stored by
			// FromJSONString.
			action = action.ToLower();
			
			if (actionList.ContainsKey(action))
			{
				return actionList[action];
			}
			
			return null;
		}
		
		//#########################################################
		public ctgEventDevice GetDevice(string device)
		{
			device = device.ToLower();
			
			if (deviceList.ContainsKey(device))
			{
				return deviceList[device];
			}
			
			return null;
		}
	
		//#########################################################
		private void Init()
		{
			deviceList		= new Dictionary<string, ctgEventDevice>();
			triggerList		= new Dictionary<string, ctgEventTrigger>();
			actionList		= new Dictionary<string, ctgEventAction>();
		}
		
		//#####################################################
		public static bool ParseInput(string s, out string type, out string tag, out string msg)
		{
			type = string.Empty;
			tag  = string.Empty;
			msg  = string.Empty;
		
			// Input has the form "type|tag|…". Fewer than two parts is rejected. Type and tag are
			// lowercased, while the message keeps its case.
			string[] parts   = s.Split('|');
			
			if (parts.Length < 2)
			{
				return false;
			}
			
			type = parts[0].ToLower();
			tag  = parts[1].ToLower();
			
			//|what|the real what|type:value|other stuff
			if (type == "interface")
			{
				string origWhat = string.Empty;
				string what		= string.Empty;
				
				if (parts.Length > 2)
				{
					origWhat   	= parts[2];
				}
			
				if (parts.Length > 3)
				{
					what   		= parts[3];
				}

				msg				= string.Empty;

				if (parts.Length > 4)
				{
					msg			= msg+parts[4];
				}
				
				// Parts with index 5 to 15 are rejoined with "|". Any part beyond the sixteenth is
				// dropped.
				for (int i = 5; i < 16; i++)
				{
					if (parts.Length <= i)
					{
						break;
					}
					
					msg = msg + "|" + parts[i];
				}
				
				return true;
			}
			else if (type == "action")
			{
				return true;
			}
			
			return false;
		}
		
		
		//############################### Parse Routines ####################################
		public static List<object> GetList(Dictionary<string,object> dict, string key)
		{
			try
			{								
				// Returns null both when the key is missing and when its value cannot be converted
				// to a list.
				if (!dict.ContainsKey(key))
				{
					return null;
				}
			
				List<object> list = ctgGlobalVariables.GetListFromJsonObject(dict[key]);
				return list;
			}
			catch
			{
				return null;
			}
		}
		
		//############################### Parse Routines ####################################
		public static string GetString(Dictionary<string,object> dict, string key)
		{
			try
			{
				// A missing key or a value that is not a string yields an empty string.
				return (string)dict[key];
			}
			catch
			{
				return string.Empty;
			}
		}
		
		//############################################################
		public static int GetInt(Dictionary<string, object> dict, string key, int defaultValue)
		{		
			try
			{
				// Only a boxed long unboxes here. A boxed int or double, a missing key, or a long
				// outside the int range all return defaultValue.
				long value = (long)dict[key];
				
				return System.Convert.ToInt32(value);
			}
			catch
			{
				return defaultValue;
			}
		}
		
		//##########################################################
		public static bool GetBool(Dictionary<string,object> dict, string key)
		{
			try
			{
				// A missing key or a value that is not a bool yields false.
				return (bool)dict[key];
			}
			catch
			{
				return false;
			}
		}
	
	}
	
	//###################################################################
	public class ctgEventDevice
	{
		public string			id 				= string.Empty;
		public string			type			= string.Empty;
		public string			address			= string.Empty;
		public string			config			= string.Empty;
		
		/// <summary>
		/// The address string parsed as an integer. It is the base for the channel offsets computed
		/// in ParseConfig.
		/// </summary>
		private int				dmxAddress		= 1;
		public int				redChannel;
		public int				greenChannel;
		public int				blueChannel;
		public int				master;
		
		public ctgEventDevice()
		{}
		
		//#######################################################
		public void ParseConfig()
		{
			dmxAddress		= 1;
			// TryParse writes 0 on failure, so a non-numeric address gives a base of 0, not the 1
			// set just above.
			int.TryParse(address, out dmxAddress);
			
			//--rrr------ggg------bbb-----mm-
			for (int i = 0; i < config.Length; i++)
			{
				char c = config[i];
				
				if (c == 'r')
				{
					redChannel = dmxAddress+i;
				}
				else if (c == 'g')
				{
					greenChannel = dmxAddress+i;
				}
				else if (c == 'b')
				{
					blueChannel = dmxAddress+i;
				}
				else if (c == 'm')
				{
					master	= dmxAddress + i;
				}
			}
		}
	}
	
	
	//########################################################################
	public class ctgEventTrigger
	{
		public string		id					= string.Empty;
		public string		tag					= string.Empty;
		public string		msg					= string.Empty;
		public string		state       		= string.Empty;
		public string		action				= string.Empty;
		public int			valueLow			= int.MinValue;
		public int			valueHigh			= int.MaxValue;
		
		public ctgEventTrigger()
		{
		}
		
		//#######################################################
		public bool Evaluate(string tag, string msg)
		{
			// A trigger tag that is empty or "all" matches any input tag. Otherwise the stored
			// lowercase tag must equal the lowercased input tag.
			if (this.tag != string.Empty && this.tag != "all" &&
				this.tag != tag.ToLower())
			{
				return false;
			}
			
			// The message test is a case-insensitive prefix match.
			if (this.msg != string.Empty && !msg.ToLower().StartsWith(this.msg))
			{
				return false;
			}
			
			if (state == string.Empty)	
			{
				return true;
			}
			
			// Parse the state value.
			string what = "|"+state+":";
			int index	= msg.ToLower().IndexOf(what);
			
			// The state key must appear after a "|" and not at the start of the message. For
			// example, trigger state "power" with bounds 2 to 5 and msg "state|power:3" finds
			// "|power:" at index 5 and reads the value from index 12.
			if (index <= 0)
			{
				return false;
			}
			
			index  = index + what.Length;
			int value	= 0;
			
			// The value runs to the next "|" or to the end of the message. A value that is not
			// numeric parses as 0 and is then checked against the bounds.
			int sep = msg.IndexOf("|", index);
			
			if (sep <= 0)
			{
				int.TryParse(msg.Substring(index), out value);
			}
			else
			{
				int.TryParse(msg.Substring(index, sep-index), out value);
			}
			
			if (value >= valueLow && value <= valueHigh)
			{
				return true;
			}
			
			return false;
		}
	}
	
	//###############################################################
	public class ctgEventAction
	{
		public string									id				= string.Empty;
		public List<ctgEventCommand>					commandList		= new List<ctgEventCommand>();
		
		public ctgEventAction()
		{
		}
	}
	
	//########################################################
	public class ctgEventCommand
	{
		public string							what			= string.Empty;
		public string							text			= string.Empty;
		public string							color			= string.Empty;
		public string							colorStart		= string.Empty;
		public string							colorEnd		= string.Empty;
		public int								time;
		public bool								wait;
		public int								valuelow		= int.MinValue;
		public int								valuehigh		= int.MaxValue;
		/// <summary>
		/// ParseColors fills each of these with four bytes: red, green, blue, and a fourth byte
		/// that SetDMXColor sends to the master channel.
		/// </summary>
		public byte[]							bColor;
		public byte[]							bColorStart;
		public byte[]							bColorEnd;
		
		public ctgEventCommand()
		{
		}
		
		//#################################################
		public void ParseColors()
		{
			bColor		= ParseColor(color);
			bColorStart	= ParseColor(colorStart);
			bColorEnd	= ParseColor(colorEnd);
		}
		
		//#################################################
		private byte[] ParseColor(string color)
		{
			byte[] bColor	= new byte[4];
			
			// Pairs of hex digits are read from the left, and any pair that is missing stays 0.
			// For example, "ff80" gives 255, 128, 0, 0, and an odd trailing digit is ignored.
			string colorReal	= color.Replace("#", string.Empty);
			
			//ffcccc - red set to 255, g 204, b 204, w 0
			
			if (colorReal.Length >= 2)
			{
				bColor[0] = ParseHex(colorReal.Substring(0,2));
			}
			
			if (colorReal.Length >= 4)
			{
				bColor[1] = ParseHex(colorReal.Substring(2,2));
			}
			
			if (colorReal.Length >= 6)
			{
				bColor[2] = ParseHex(colorReal.Substring(4,2));
			}
			
			if (colorReal.Length >= 8)
			{
				bColor[3] = ParseHex(colorReal.Substring(6,2));
			}
			
			return bColor;		
		}
		
		//##############################################
		private byte ParseHex(string s)
		{
			s				= s.ToLower();

			byte a			= HexToByte(s.Substring(0,1));
			byte b			= HexToByte(s.Substring(1,1));

			// Combines the two digits as high and low nibble. For example, "7f" gives 7 * 16 + 15
			// = 127.
			int c  = a*16 + b;
			
			return (byte)c;
		}
		
		//################################################
		private static byte HexToByte(string s)
		{
			if (s == "a")
			{
				return 10;
			}
			if (s == "b")
			{
				return 11;
			}
			if (s == "c")
			{
				return 12;
			}
			if (s == "d")
			{
				return 13;
			}
			if (s == "e")
			{
				return 14;
			}
			if (s == "f")
			{
				return 15;
			}
			
			byte b = 0;
			
			// Characters a to f are handled above. Digits parse normally, and any other character
			// becomes 0.
			byte.TryParse(s, out b);
			
			return b;
		}
		
		//#############################################
		private static float Max(float a, float b)
		{
			if (a > b)
			{
				return a;
			}
			
			return b;
		}
		
		//##########################################
		private static float Min(float a, float b)
		{
			if (a < b)
			{
				return a;
			}
			
			return b;
		}
		
		//##########################################
		public static string HueBody(byte[] color)
		{
			// Black turns the light off, and the fourth byte is ignored here.
			if (color[0] == 0 &&
				color[1] == 0 &&
				color[2] == 0)
			{
				return "{\"on\":false}";
			}
			
			// convert
			float hue = 0;
			float sat = 0;
			float brt = 0;
			
			RGBToHSL(color, out hue, out sat, out brt);
			
			// sat - 0 - 255
			// brt - 0 - 255
			// hue - ((int)(hue*65535))
			
			byte  bSat = (byte)(sat*255);
			byte  bBrt = (byte)(brt*255);
			int   iHue = (int)(hue*65535);

			string s	= 	"{\"on\":true, \"sat\":"+bSat.ToString()+", \"bri\":"+bBrt.ToString()+", \"hue\":"+iHue.ToString()+"}";
			
			return s;
		}
		
		//##########################################
		public static void RGBToHSL(byte[] color, out float h, out float s, out float l)
		{
			// Convert RGB to a 0.0 to 1.0 range.
			float r		= color[0]/255.0f;
			float g		= color[1]/255.0f;
			float b		= color[2]/255.0f;

			h			= 0;
			s			= 0;
			l			= 0;

			// Since we're converting from RGB to HLS, we need to work out the
			// max and min values of r, g, and b.
			float max, min;
			max = Max( r, g );
			max = Max( max, b );
			min = Min( r, g );
			min = Min( min, b );
			
			// Now we have max and min, we can calculate the Luminosity
			// (max + min / 2).
			l = ( min + max ) / 2.0f;
			
			
			// If the Luminosity is 0, then we've got a black value since there's
			// no colour or light... and so we can exit from the function 
			// immediately.
			if( l <= 0.0f ) 
			{
				return;
			}
			
			// Next we want to calculate the Saturation.  This is found by taking
			// (max - min), and calculating if l (luminosity) is less than 0.5, it's
			// that value, otherwise it's (2.0 - max - min) then we divide max minus
			// min by the number we just calculated.
			s = max - min;
			
			
			// It we got a 0 for saturation, that means we've got a shade of grey, and
			// so we don't need to go any further.
			if( s > 0.0f ) 
			{
				s = s / ( l <= 0.5f ? max + min : 2.0f - max - min );
			}
			else 
			{
				return;
			}
			
			// r,g,b values are from 0 to 1
			// h = 0 to 360 (stored as 0.0 to 1.0)
			// s = 0 to 1
			// l = 0 to 1
			// In,
			// max = max. value of r,g,b
			// min = min. value of r,g,b
			// L = (max + min)/2
			//
			// if max= min then H= 0 (actually h = UNDEFINED)
			// 
			// If max= min then H= 0 (actually h = UNDEFINED)
			//
			// Else:
 			// If L<= 0.5 then S = (max - min)/(max + min) 
			// Else S = (max - min)/(2.0 - max - min) 
			//
			// If R = max then H = (G - B)/(max - min) 
			// If G = max then H = 2.0 + (B - R)/(max - min) 
			// If B = max then H = 4.0 + (R - G)/(max - min) 
			// 
			// H = H / 6.0 //(to bring it to a number between 0 and 1)
			// 			
			// Next up is getting delta of max and min
			float delta = max - min;
			
			// Calculating hue (range from 0 to 1) which 
			// is typically in degrees (0 to 360 degrees). 
			// We will consider this range from 0 to 1 which 
			// is constant throughout the calculations.
			float rDelta = (max - r)/delta;
			float gDelta = (max - g)/delta;
			float bDelta = (max - b)/delta;
			
			// If the Red value is the maximum value, then work out the Hue
			// using math
			if( r == max )
			{
				// Each branch yields a value from 0 to 6 around the color wheel, and the division
				// below scales it to 0–1. For example, pure green [0,255,0] takes the green branch
				// with b == min, giving 1 + rDelta = 2 and then h = 2 / 6, about 0.333.
				h = g == min ? 5.0f + bDelta : 1.0f - gDelta;
			}
			// If the Green value is the maximum value, then work out the 
			// Hue using math value
			else if( g == max ) 
			{
				h = b == min ? 1.0f + rDelta : 3.0f - bDelta;
			}
			// The only other option is that the Blue value is the maximum
			// value, and so we'll work out the appropriate Hue using math as
			// well.
			else
			{
				h = r == min ? 3.0f + gDelta : 5.0f - rDelta;
			}
			
			h = h / 6.0f; //(to bring it to a number between 0 and 1)			
		}	
	}
	
	
	//##########################################################################
	public class ctgEventSystemHandler
	{
		/// <summary>
		/// Each handler runs its one action exactly once, on a thread started by the constructor,
		/// so the caller does not block.
		/// </summary>
		private ctgEventAction				action;
		private System.Threading.Thread		thread;
		private ctgEventDocument			eventDoc;
		
		public ctgEventSystemHandler(ctgEventDocument eventDoc, ctgEventAction action)
		{
			this.eventDoc		= eventDoc;
			this.action			= action;
			thread				= new System.Threading.Thread(ThreadStart);
			thread.Start();
		}
		
		//####################################################
		private void ThreadStart()
		{
			// Commands run in list order. "pause" sleeps for time milliseconds, "process" launches
			// command.text, and any other value is looked up as a device id. An unknown device
			// skips the command.
			foreach(ctgEventCommand command in action.commandList)
			{
				if (command.what == string.Empty)
				{
					continue;
				}
				
				if (command.what == "pause")
				{
					System.Threading.Thread.Sleep(command.time);
					continue;
				}
				
				if (command.what == "process")
				{
					System.Diagnostics.Process.Start(command.text);
					continue;
				}
				
				ctgEventDevice device = eventDoc.GetDevice(command.what);
				
				if (device == null)
				{
					continue;
				}
				
				// IS this a color or a special command...
				if (command.color != string.Empty)
				{
					// A fixed color is applied first. A command that also has fade colors then
					// fades after setting it.
					SetColor(eventDoc, device, command.bColor);
				}
				
				// A fade needs both endpoint colors and a positive time. With wait set, later
				// commands wait for the fade to finish; otherwise the fade runs on its own thread.
				if (command.colorStart != string.Empty && command.colorEnd != string.Empty && command.time > 0)
				{
					if (command.wait)
					{
						Fade(eventDoc, device, command);
					}
					else
					{
						System.Threading.Thread thread = new System.Threading.Thread(()=>
						{
							Fade(eventDoc, device, command);
						});
						
						thread.Start();
					}
				}
			}
		}
		
		//###############################################################
		public static void SetColor(ctgEventDocument doc, ctgEventDevice device, byte[] color)
		{
			// Devices of any type other than "dmx" or "hue" are ignored.
			if (device.type == "dmx")
			{
				SetDMXColor(device, color);
			}
			else if (device.type == "hue")
			{
				SetHUEColor(doc, device, color);
			}
		}
		
		
		//###############################################################
		public static void Fade(ctgEventDocument doc, ctgEventDevice device, ctgEventCommand command)
		{
			int interval	= 10; // 10 ms interval or 100 times a second.
			
			int count		= (int)(command.time/interval);
			
			
			float[] start	= new float[4];
			float[] delta	= new float[4];
			
			for (int i = 0; i < 4; i++)
			{
				start[i] = (float)command.bColorStart[i];
				delta[i] = (float)command.bColorEnd[i] - (float)command.bColorStart[i];
			}
			
			// Sends the start color, then on each pass advances every channel by delta × elapsed /
			// total time using the milliseconds measured since the previous pass. For example,
			// fading 0 to 200 over 1000 ms adds 2.4 after a 12 ms pass. The loop stops once the
			// summed elapsed time passes the total.
			SetColor(doc, device, command.bColorStart);
			
			System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
			
			watch.Start();
			float time    = (float)command.time;
			
			byte[] color  = new byte[4];
			
			while(time >= 0)
			{
				watch.Stop();
				float elapse = (float)watch.ElapsedMilliseconds;
				watch.Reset();
				watch.Start();
				
				float percentage = (float)elapse/(float)command.time;
				
				for (int i = 0; i < 4; i++)
				{
					start[i] = start[i] + ((float)delta[i] * percentage);
					color[i] = Clamp(start[i]);
				}
				
				SetColor(doc, device, color);
				
				System.Threading.Thread.Sleep(interval);
				
				time     -= elapse;
			}

			// The exact end color is sent last, which removes any rounding or timing drift from
			// the steps.
			SetColor(doc, device, command.bColorEnd);
		}
		
		//#####################################################
		public static void SetHUEColor(ctgEventDocument doc, ctgEventDevice device, byte[] color)
		{
			// The address is appended directly to the Hue base, followed by "/state". The path and
			// the JSON body are then passed to PUTRequest.
			string path  = doc.hueapi +device.address;
			path = path + "/state";
	
			string body			 = ctgEventCommand.HueBody(color);
			PUTRequest request   = new PUTRequest(path, body);
		}
		
		//####################################################
		public static void SetDMXColor(ctgEventDevice device, byte[] color)
		{
			// Uses the channels computed by ParseConfig, and the fourth color byte goes to the
			// master channel.
			OpenDMX.setDmxValue(device.redChannel, color[0]);
			OpenDMX.setDmxValue(device.greenChannel, color[1]);
			OpenDMX.setDmxValue(device.blueChannel, color[2]);
			OpenDMX.setDmxValue(device.master, color[3]);
		}
		
		//#################################################################
		public static byte Clamp(float f)
		{
			// Values below 0 or above 255 are pinned to the limits, and values in range are
			// truncated. For example, 127.9 becomes 127.
			if (f < 0)
			{
				return (byte)0;
			}
			
			if (f > 255)
			{
				return (byte)255;
			}
			
			return (byte)f;		
		}
		
		
	}
}
