/*
 * Detects the installed Exchange version from the registry, opens a PowerShell session through
 * that version's snap-in, and walks a fixed sequence of steps over the Exchange client-access
 * servers: permission check, reading service, certificate and CAS array settings, building and
 * saving update and rollback scripts, applying new internal URIs, recycling the Autodiscover app
 * pool and checking DNS. DetermineExchangeVersion must succeed first, because it sets
 * exchangeVersion and fills commandList, and every PowerShell step needs psConnection from Connect
 * or ReConnect. The step methods take a PSThreadCommand, wrap their work in a log section and
 * report progress or failure through its notifications instead of throwing. The bool methods
 * report failure through lastErrorInfo. When Globals.simulateExchange is set, most steps sleep
 * briefly instead of touching Exchange.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Management.Automation;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using Microsoft.Win32;
using System.IO.Compression;

namespace VelteTo
{
	class ExchangeConfiguration
	{
		/// <summary>
		/// Unknown means detection failed or has not run; NotSupported is what ParseExchangeVersion
		/// returns for any text it cannot match.
		/// </summary>
		public enum ExchangeVersions
		{
			Unknown = 0,
			NotSupported,
			Exchange2007,
			Exchange2010,
			Exchange2013,
		}

		/// <summary>
		/// Set only by ReadCertificateSettings. Exchange2007Warning is used when the local 2007
		/// server's certificate is fine but the server list holds more than one server.
		/// </summary>
		public enum CertificateStatus
		{
			Unknown = 0,
			OK,
			Mismatch,
			NotConfigured,
			Exchange2007Warning,
		}

		public const string exchange2007SnapinName = "Microsoft.Exchange.Management.PowerShell.Admin";
		public const string exchange2010SnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
		/// <summary>
		/// Exchange 2013 loads the same snap-in name as Exchange 2010.
		/// </summary>
		public const string exchange2013SnapinName = "Microsoft.Exchange.Management.PowerShell.E2010";
		public const string exchangeApplicationPoolName = "MSExchangeAutodiscoverAppPool";

		public ExchangeVersions exchangeVersion;
		public CertificateStatus certificateStatus;
		public ErrorInfo lastErrorInfo;
		public ExchangeServerList serverList = new ExchangeServerList();
		public ExchangeCASArrayList casArrayList = new ExchangeCASArrayList();
		public PSConnection psConnection;
		public List<string> casServerList = new List<string>();
		/// <summary>
		/// Null until DetermineExchangeVersion succeeds, so ReadCommandSettings and
		/// UpdateCommandSettings must not run before it.
		/// </summary>
		public List<ExchangeCommandInfo> commandList;
		/// <summary>
		/// Stored by SetNewHostname and read later by VerifyNewHostnameDNSRecord.
		/// </summary>
		public string newHostname;
		public string rollbackScript;
		public string updateScript;

		/// <summary>
		/// Scans the Uninstall subkeys whose names begin with "MICROSOFT EXCHANGE", in any case,
		/// and takes the first one whose DisplayVersion parses to a supported version. Entries that
		/// parse to NotSupported are skipped and the scan goes on. Any exception drops through to
		/// the Unknown result, and on failure lastErrorInfo is left as it was.
		/// </summary>
		public bool DetermineExchangeVersion()
		{
			// Simulation always pretends to be Exchange 2007, so the 2007 command list and code
			// paths are the ones exercised.
			if (Globals.simulateExchange)
			{
				exchangeVersion = ExchangeVersions.Exchange2007;
				LoadExchangeCommandList();
				lastErrorInfo = null;
				return true;
			}

			try
			{
				using (RegistryKey baseRegKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall", false))
				{
					string[] appKeyNames = baseRegKey.GetSubKeyNames();
					foreach (string appKeyName in appKeyNames)
					{
						if (appKeyName.ToUpper().StartsWith("MICROSOFT EXCHANGE"))
						{
							using (RegistryKey appRegKey = baseRegKey.OpenSubKey(appKeyName))
							{
								string version = (string)appRegKey.GetValue("DisplayVersion");
								if (version.Length > 0)
								{
									exchangeVersion = ParseExchangeVersion(version);
									if (exchangeVersion != ExchangeVersions.NotSupported)
									{
										LoadExchangeCommandList();
										lastErrorInfo = null;
										return true;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}

			exchangeVersion = ExchangeVersions.Unknown;
			return false;
		}

		public static ExchangeVersions ParseExchangeVersion(string versionInfo)
		{
			if (versionInfo != null)
			{
				versionInfo = versionInfo.ToLower();
				if (versionInfo.StartsWith("8.") || versionInfo.IndexOf("(8.") >= 0 || versionInfo.IndexOf("version 8.") >= 0)
				{
					return ExchangeVersions.Exchange2007;
				}
				else if (versionInfo.StartsWith("14.") || versionInfo.IndexOf("(14.") >= 0 || versionInfo.IndexOf("version 14.") >= 0)
				{
					return ExchangeVersions.Exchange2010;
				}
				else if (versionInfo.StartsWith("15.") || versionInfo.IndexOf("(15.") >= 0 || versionInfo.IndexOf("version 15.") >= 0)
				{
					return ExchangeVersions.Exchange2013;
				}
			}

			return ExchangeVersions.NotSupported;
		}

		public static string GetExchangeVersionName(ExchangeVersions version)
		{
			switch (version)
			{
				case ExchangeVersions.Exchange2007: return "Exchange 2007";
				case ExchangeVersions.Exchange2010: return "Exchange 2010";
				case ExchangeVersions.Exchange2013: return "Exchange 2013";
				default: return "Unknown Exchange Version";
			}
		}

		public string ExchangeSnapinName
		{
			get
			{
				if (exchangeVersion == ExchangeVersions.Exchange2007)
				{
					return exchange2007SnapinName;
				}
				else if (exchangeVersion == ExchangeVersions.Exchange2010)
				{
					return exchange2010SnapinName;
				}
				else if (exchangeVersion == ExchangeVersions.Exchange2013)
				{
					return exchange2013SnapinName;
				}

				// Empty for Unknown and NotSupported, which would leave PSConnection.Connect
				// without a snap-in name.
				return string.Empty;
			}
		}

		public string ExchangeAdminRoleName
		{
			get
			{
				if (exchangeVersion == ExchangeVersions.Exchange2007)
				{
					return "Exchange Organization Administrators";
				}
				else if (exchangeVersion == ExchangeVersions.Exchange2010 || exchangeVersion == ExchangeVersions.Exchange2013)
				{
					return "Exchange Organization Management";
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// The hostname is stored before any URI is built, so it stays set even if a server fails.
		/// Servers are processed in list order and the first failure stops the loop, so servers
		/// earlier in the list have already had BuildNewUri called.
		/// </summary>
		public bool SetNewHostname(string hostname)
		{
			try
			{
				newHostname = hostname;

				foreach (ExchangeServerInfo serverInfo in serverList)
				{
					if (!serverInfo.BuildNewUri(hostname))
					{
						throw new Exception(serverInfo.LastErrorMessage);
					}
				}
				lastErrorInfo = null;
				return true;
			}
			catch (Exception e)
			{
				lastErrorInfo = new ErrorInfo(e.Message);
				return false;
			}
		}

		public void Connect(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("ExchangeConnect");
				Globals.LogFile.AppendLine("here1");
				threadCommand.SendNotification(true);

				Globals.LogFile.AppendLine("here2");

				// An existing connection is reused as is. Only a missing one is created, so
				// calling Connect again after success does no PowerShell work.
				if (psConnection == null)
				{
					Globals.LogFile.AppendLine("here3");

					psConnection = new PSConnection();

					Globals.LogFile.AppendLine("here4");

					if (Globals.simulateExchange)
					{
						Thread.Sleep(10);
					}
					else
					{
						Globals.LogFile.AppendLine("here5");

						if (!psConnection.Connect(ExchangeSnapinName))
						{
							Globals.LogFile.AppendLine("here6");
							string connectError = psConnection.LastErrorMessage;
							// The failed connection is cleared and dropped, so the next Connect
							// call starts a fresh one rather than reusing a broken session.
							psConnection.Clear();
							psConnection = null;
							throw new Exception(connectError);
						}

						Globals.LogFile.AppendLine("here7");
					}

					Globals.LogFile.AppendLine("here8");
				}

				Globals.LogFile.AppendLine("here9");

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				// Non-ErrorInfo exceptions, including the one thrown above with the connection
				// message, are wrapped under the PowerShell connection error text.
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorSrringPSConnection, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Unlike Connect, this always discards any existing connection and builds a new one, even
		/// if the old one was working.
		/// </summary>
		public void ReConnect(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("ExchangeReConnect");
				threadCommand.SendNotification(true);

				if (psConnection != null)
				{
					psConnection.Clear();
					psConnection = null;
				}

				psConnection = new PSConnection();

				if (Globals.simulateExchange)
				{
					Thread.Sleep(10);
				}
				else if (!psConnection.Connect(ExchangeSnapinName))
				{
					string connectError = psConnection.LastErrorMessage;
					psConnection.Clear();
					psConnection = null;
					throw new Exception(connectError);
				}

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorSrringPSConnection, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// On 2007 the user passes when Get-ExchangeAdministrator reports the OrgAdmin role. On
		/// 2010 and 2013 the user's DN must appear among the members of the "Organization
		/// Management" role group, compared without regard to case. Only a user who passes goes on
		/// to CheckServerVersions. A user who fails gets an access message, and the log section is
		/// closed as failed.
		/// </summary>
		public void VerifyUserPermissions(PSThreadCommand threadCommand)
		{
			string currentUserDN = string.Empty;

			try
			{
				Globals.LogFile.StartSection("VerifyAccessPermissions");
				threadCommand.SendNotification(true);

				if (Globals.simulateExchange)
				{
					Thread.Sleep(10);
					Globals.LogFile.EndSection(true);
					threadCommand.SendNotification(false, true);
					return;
				}

				// The DN is captured before the checks so that both catch blocks can name the user
				// in their messages.
				currentUserDN = Globals.GetCurrentUserDN();

				if ((currentUserDN == null) || (currentUserDN.Length == 0))
				{
					throw new ErrorInfo(Properties.Resources.ErrorStringCurrentUserDNNotFound);
				}

				if (exchangeVersion == ExchangeVersions.Exchange2007)
				{
					using (PSCommand psCommand = psConnection.CreateCommand("Get-ExchangeAdministrator"))
					{
						psCommand.AddParameter("Identity", currentUserDN);

						if (!psCommand.Execute())
						{
							throw new Exception(psCommand.LastErrorMessage);
						}

						foreach (PSResultObject resultObject in psCommand)
						{
							string role = resultObject["Role"];
							if ((role != null) && (role.Length > 0) && role.Equals("OrgAdmin", StringComparison.OrdinalIgnoreCase))
							{
								// CheckServerVersions runs only for a user who passes, and it can
								// throw the mixed-environment ErrorInfo. That error is caught
								// below and reported as a failure of this step.
								CheckServerVersions();
								Globals.LogFile.EndSection(true);
								threadCommand.SendNotification(false, true);
								return;
							}
						}
					}

					Globals.LogFile.EndSection(false);
					// Reaching this line means the command ran but no result had the OrgAdmin
					// role, so this is a normal access denial rather than an exception.
					threadCommand.SendNotification(ErrorInfo.CreateMessage(Properties.Resources.ErrorStringCurrentUserAccessLevel2007, currentUserDN));
				}
				else
				{
					using (PSCommand psCommand = psConnection.CreateCommand("Get-RoleGroupMember"))
					{
						psCommand.AddParameter("Identity", "Organization Management");

						if (!psCommand.Execute())
						{
							throw new Exception(psCommand.LastErrorMessage);
						}

						foreach (PSResultObject resultObject in psCommand)
						{
							string dn = resultObject["DistinguishedName"];
							if ((dn != null) && (dn.Length > 0) && dn.Equals(currentUserDN, StringComparison.OrdinalIgnoreCase))
							{
								CheckServerVersions();
								Globals.LogFile.EndSection(true);
								threadCommand.SendNotification(false, true);
								return;
							}
						}
					}
					
					Globals.LogFile.EndSection(false);
					threadCommand.SendNotification(ErrorInfo.CreateMessage(Properties.Resources.ErrorStringCurrentUserAccessLevel, currentUserDN));
				}
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = ErrorInfo.CreateMessageWithDetail(Properties.Resources.ErrorStringCurrentUserAccessCheckFailed, currentUserDN, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Runs Get-ExchangeServer and adds the Name of every client-access server to
		/// casServerList. Each such server's AdminDisplayVersion must parse to the same version
		/// detected locally, or a mixed-environment ErrorInfo is thrown. Servers that are not
		/// client-access servers are ignored, whatever their version.
		/// </summary>
		void CheckServerVersions()
		{
			using (PSCommand psCommand = psConnection.CreateCommand("Get-ExchangeServer"))
			{
				if (!psCommand.Execute())
				{
					throw new Exception(psCommand.LastErrorMessage);
				}

				foreach (PSResultObject resultObject in psCommand)
				{
					object val = resultObject["IsClientAccessServer"];
                    // The flag is accepted either as a real Boolean true or as the string "True"
                    // in any case, since the result value may arrive in either form.
                    if ((val is Boolean && (Boolean)val) || (val is string && ((string)val).Equals("True", StringComparison.OrdinalIgnoreCase)))
                    {
                        casServerList.Add(resultObject["Name"]);

						ExchangeVersions ev = ParseExchangeVersion(resultObject["AdminDisplayVersion"].ToString());
						if (ev != exchangeVersion)
						{
							throw new ErrorInfo(Properties.Resources.ErrorStringMixedExchangeEnvironments);
						}
					}
                }
			}
		}

		/// <summary>
		/// Runs each command in commandList against all servers through
		/// serverList.ReadCommandSetting, sending a start notification and a done notification per
		/// command. The first failure stops the loop, and the failing command's name is carried
		/// into the error.
		/// </summary>
		public void ReadCommandSettings(PSThreadCommand threadCommand)
		{
			string currentCommand = string.Empty;

			try
			{
				Globals.LogFile.StartSection("ReadServiceSettings");

				foreach (ExchangeCommandInfo commandInfo in commandList)
				{
					currentCommand = commandInfo.commandName;
					threadCommand.SendNotification(currentCommand, true);

					if (Globals.simulateExchange)
					{
						Thread.Sleep(10);
					}
					else
					{
						if (!serverList.ReadCommandSetting(psConnection, commandInfo))
						{
							throw ErrorInfo.CreateMessageWithDetail(Properties.Resources.ErrorStringReadCommandSetting, currentCommand, serverList.LastErrorMessage);
						}

						// ClientAccessServer is the first entry in both command lists, so this
						// check runs right after the first read. It requires at least one server
						// and requires the local machine to be among them before the other
						// commands are read.
						if (commandInfo.commandName.Equals("ClientAccessServer", StringComparison.OrdinalIgnoreCase))
						{
							if (serverList.Count == 0)
							{
								throw new ErrorInfo(Properties.Resources.ErrorStringNoCASServersFound);
							}

							if (serverList.LocalMachineServerInfo == null)
							{
								throw new ErrorInfo(Properties.Resources.ErrorStringNoRunningOnCAS);
							}
						}
					}

					// The last command is found by reference against the final list entry. Its
					// done notification carries the extra true and is sent only after the log
					// section has been closed as successful.
					if (object.ReferenceEquals(commandInfo, commandList[commandList.Count - 1]))
					{
						Globals.LogFile.EndSection(true);
						threadCommand.SendNotification(currentCommand, false, true);
					}
					else
					{
						threadCommand.SendNotification(currentCommand, false, false);
					}
				}
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(currentCommand, e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = ErrorInfo.CreateMessageWithDetail(Properties.Resources.ErrorStringReadCommandSetting, currentCommand, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(currentCommand, newErrorInfo);
			}
		}

		public void ReadCertificateSettings(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("ReadCerificateSettings");
				threadCommand.SendNotification(true);

				certificateStatus = CertificateStatus.OK;

				// On 2010 and 2013 every server is checked in three passes. Any failed read gives
				// Unknown. Otherwise any empty thumbprint gives NotConfigured. Otherwise every
				// thumbprint is compared with the first one, ignoring case. For example, "AB",
				// "ab", "CD" gives Mismatch at the third server, while "AB", "ab" stays OK.
				if (exchangeVersion != ExchangeVersions.Exchange2007)
				{
					foreach (ExchangeServerInfo serverInfo in serverList)
					{
						if (Globals.simulateExchange)
						{
							Thread.Sleep(10);
						}
						else if (serverInfo.Certificate.ReadConfiguration(psConnection, serverInfo.Name))
						{
							serverInfo.Certificate.LoadConfiguredCertificate();
						}
						else
						{
							// A failed read does not stop the loop, so the remaining servers are
							// still read. Only the status records the failure.
							certificateStatus = CertificateStatus.Unknown;
						}
					}

					if (certificateStatus == CertificateStatus.OK)
					{
						foreach (ExchangeServerInfo serverInfo in serverList)
						{
							if (serverInfo.Certificate.Thumbprint.Length == 0)
							{
								certificateStatus = CertificateStatus.NotConfigured;
								break;
							}
						}

						if (certificateStatus == CertificateStatus.OK)
						{
							string foundThumbprint = null;

							foreach (ExchangeServerInfo serverInfo in serverList)
							{
								if (foundThumbprint == null)
								{
									foundThumbprint = serverInfo.Certificate.Thumbprint;
								}
								else if (!foundThumbprint.Equals(serverInfo.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
								{
									certificateStatus = CertificateStatus.Mismatch;
									break;
								}
							}
						}
					}
				}
				else
				{
					// On 2007 only the local server's certificate is examined. The else-if chain
					// stops at the first failing check, and Exchange2007Warning is reached only
					// when everything passed and the server list holds more than one server.
					if (Globals.simulateExchange)
					{
						Thread.Sleep(10);
					}
					else
					{
						// Retrieve Cas Server information found on the local system...
						ExchangeServerInfo casInfo = serverList.LocalMachineServerInfo;

						if (casInfo == null)
						{
							certificateStatus = CertificateStatus.Unknown;
						}

						// Read the current configured certificate information from Exchange
						else if (!casInfo.Certificate.ReadConfiguration(psConnection, null))
						{
							certificateStatus = CertificateStatus.Unknown;
						}

						else if (casInfo.Certificate.Thumbprint.Length == 0)
						{
							certificateStatus = CertificateStatus.NotConfigured;
						}

						// Load the configured certificate's CN and date information from the local system
						else if (!casInfo.Certificate.LoadConfiguredCertificate())
						{
							certificateStatus = CertificateStatus.Unknown;
						}
						else if (serverList.Count > 1)
						{
							certificateStatus = CertificateStatus.Exchange2007Warning;
						}
					}
				}

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorStringReadCertificateSettings, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		public void ReadCASArraySettings(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("ReadCASArraySettings");
				threadCommand.SendNotification(true);

				if (Globals.simulateExchange)
				{
					Thread.Sleep(10);
				}
				else if (!casArrayList.Load(psConnection))
				{
					throw new Exception(casArrayList.LastErrorMessage);
				}

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorStringReadCASArray, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Writes updateScript to a fixed file name relative to the current working directory,
		/// replacing any existing file. It then pauses 1.5 seconds before reporting success.
		/// </summary>
		public void SaveUpdateScript(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("SaveUpdateScript");
				threadCommand.SendNotification(true);

				Globals.LogFile.AppendEvent("Creating file: UpdateExchangeInternalNameScript.ps1");
				using (StreamWriter writer = new StreamWriter("UpdateExchangeInternalNameScript.ps1", false))
				{
					Globals.LogFile.AppendEvent("Writing file: UpdateExchangeInternalNameScript.ps1");
					writer.Write(updateScript);
					writer.Flush();
					writer.Close();
				}

				Thread.Sleep(1500);

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				// Write failures are reported with the backup-file error text, the same text
				// SaveRollbackScript uses.
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorStringCreateBackupFile, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Mirrors SaveUpdateScript for rollbackScript, using its own fixed file name in the
		/// current working directory.
		/// </summary>
		public void SaveRollbackScript(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("SaveRollbackScript");
				threadCommand.SendNotification(true);

				Globals.LogFile.AppendEvent("Creating file: RollbackExchangeInternalNameScript.ps1");
				using (StreamWriter writer = new StreamWriter("RollbackExchangeInternalNameScript.ps1", false))
				{
					Globals.LogFile.AppendEvent("Writing file: RollbackExchangeInternalNameScript.ps1");
					writer.Write(rollbackScript);
					writer.Flush();
					writer.Close();
				}

				Thread.Sleep(1500);

				Globals.LogFile.EndSection(true);
				threadCommand.SendNotification(false, true);
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorStringCreateBackupFile, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Builds the update script with the update header template. On failure, updateScript keeps
		/// its previous value and the error goes to lastErrorInfo: an ErrorInfo is kept as is and
		/// any other exception is wrapped by its message.
		/// </summary>
		public bool CreateUpdateScript()
		{
			try
			{
				updateScript = CreatePowerShellScript(Properties.Resources.TemplateStringPowerShellUpdateScriptHeader, true);
				return true;
			}
			catch (ErrorInfo e)
			{
				lastErrorInfo = e;
			}
			catch (Exception e)
			{
				lastErrorInfo = new ErrorInfo(e.Message);
			}

			return false;
		}

		/// <summary>
		/// Same as CreateUpdateScript, but uses the rollback header and passes false, so each
		/// setting builds its rollback commands instead of its update commands.
		/// </summary>
		public bool CreateRollbackScript()
		{
			try
			{
				rollbackScript = CreatePowerShellScript(Properties.Resources.TemplateStringPowerShellRollbackScriptHeader, false);
				return true;
			}
			catch (ErrorInfo e)
			{
				lastErrorInfo = e;
			}
			catch (Exception e)
			{
				lastErrorInfo = new ErrorInfo(e.Message);
			}

			return false;
		}

		/// <summary>
		/// Makes two passes over every enabled setting of every server. The first builds a readable
		/// intro listing each setting's command, indented four spaces and separated by CRLF, with
		/// an extra CRLF between servers. The second builds the executable commands. The header
		/// template is formatted with the tool name, the application file name, the admin role name
		/// and the intro, and the result is placed into the main template with the other
		/// placeholders.
		/// </summary>
		string CreatePowerShellScript(string headerTemplate, bool isUpdateScript)
		{
			StringBuilder commands = new StringBuilder();
			StringBuilder introMessage = new StringBuilder();

			foreach (ExchangeServerInfo serverInfo in serverList)
			{
				// The separator is added only once the intro already has text, so nothing leads
				// the first server's lines.
				if (introMessage.Length > 0)
				{
					introMessage.Append("\r\n");
				}

				foreach (ExchangeSettingInfo settingInfo in serverInfo.Settings)
				{
					if (settingInfo.UpdateEnabled)
					{
						if (introMessage.Length > 0)
						{
							introMessage.Append("\r\n");
						}

						introMessage.Append("    ");
						if (!settingInfo.BuildScript(introMessage, isUpdateScript))
						{
							throw new Exception(settingInfo.LastErrorMessage);
						}
					}
				}
			}

			string commandDate = string.Format(headerTemplate, "SyviTec Internal Name Tool", Globals.GetAppFileName(),
				ExchangeAdminRoleName, introMessage.ToString());
			// This copy is escaped for use inside a double-quoted PowerShell string: CR becomes
			// `r, LF becomes `n, a quote becomes a backtick-quote, and __LINE_BREAK__ markers are
			// removed. It is then framed by two escaped blank lines on each side.
			string introString = "`r`n`r`n" + commandDate.Replace("\r", "`r").Replace("\n", "`n").Replace("\"", "`\"").Replace("__LINE_BREAK__", "") + "`r`n`r`n";
			// The plain header copy keeps real line breaks, with each __LINE_BREAK__ marker turned
			// into CRLF.
			commandDate = commandDate.Replace("__LINE_BREAK__", "\r\n");

			foreach (ExchangeServerInfo serverInfo in serverList)
			{
				foreach (ExchangeSettingInfo settingInfo in serverInfo.Settings)
				{
					if (settingInfo.UpdateEnabled)
					{
						if (commands.Length > 0)
						{
							commands.Append("\r\n");
						}

						commands.Append("$command = \"");
						StringBuilder bld = new StringBuilder();
						if (!settingInfo.BuildScript(bld, isUpdateScript))
						{
							throw new Exception(settingInfo.LastErrorMessage);
						}

						// Quotes in the generated command are escaped with a backtick so the
						// command fits in the double-quoted assignment. For example, Set-X
						// -Identity "a" becomes $command = "Set-X -Identity `"a`"", followed by
						// UpdateSetting $command.
						commands.Append(bld.Replace("\"", "`\""));
						commands.Append("\"\r\nUpdateSetting $command\r\n");
					}
				}

				// A RecycleAppPool call is emitted for every server in the list, including one
				// with no enabled settings.
				commands.Append("\r\nRecycleAppPool \"");
				commands.Append(serverInfo.Name);
				commands.Append("\"\r\n");
			}

			string permissionCheckFunction;
			// Exchange 2007 gets its own permission-check function. Exchange 2010, 2013 and any
			// other value all get the shared one.
			if (exchangeVersion == ExchangeVersions.Exchange2007)
			{
				permissionCheckFunction = Properties.Resources.TemplateStringPowerShell2007PermissionCheckFunction;
			}
			else
			{
				permissionCheckFunction = Properties.Resources.TemplateStringPowerShell201XPermissionCheckFunction;
			}

			return new StringBuilder().Append(Properties.Resources.PowerShellScriptTemplate)
				.Replace("__HEADER__", commandDate)
				.Replace("__INTRO_MESSAGE__", introString)
				.Replace("___PERMISSION_CHECK_FUNCTION__", permissionCheckFunction)
				.Replace("__APP_POOL_NAME__", exchangeApplicationPoolName)
				.Replace("__SNAPIN_NAME__", ExchangeSnapinName)
				.Replace("__SCRIPT_COMMANDS__", commands.ToString()).ToString();
		}

		/// <summary>
		/// Rebuilds commandList from scratch for the current exchangeVersion, with six entries in
		/// either branch, and ClientAccessServer always comes first. Only the 2007 list has
		/// UMVirtualDirectory, and only the other list has ECPVirtualDirectory. OWA entries take a
		/// result filter, and the later WebServicesVirtualDirectory entry passes an extra true
		/// flag. Each entry's last argument is a reference page link.
		/// </summary>
		void LoadExchangeCommandList()
		{
			commandList = new List<ExchangeCommandInfo>();

			if (exchangeVersion == ExchangeVersions.Exchange2007)
			{
				commandList.Add(new ExchangeCommandInfo("ClientAccessServer", "Name", "AutodiscoverServiceInternalUri", "AutodiscoverServiceInternalUri", "http://technet.microsoft.com/en-us/library/bb125157(v=exchg.80).aspx"));
				commandList.Add(new ExchangeCommandInfo("OABVirtualDirectory", "http://technet.microsoft.com/en-us/library/bb123595(v=exchg.80).aspx"));
				commandList.Add(new ExchangeCommandInfo("WebServicesVirtualDirectory", "http://technet.microsoft.com/en-us/library/aa998810(v=exchg.80).aspx"));
				commandList.Add(new ExchangeCommandInfo("ActiveSyncVirtualDirectory", "http://technet.microsoft.com/en-us/library/bb125170(v=exchg.80).aspx"));
				commandList.Add(new ExchangeCommandInfo("OWAVirtualDirectory", new ExchangeCommandInfo.ExchangeCommandResultFilter(ExchangeCommandInfo.CommandOWAVirtualDirectoryFilter), "http://technet.microsoft.com/en-us/library/aa998849(v=exchg.80).aspx"));
				commandList.Add(new ExchangeCommandInfo("UMVirtualDirectory", "http://technet.microsoft.com/en-us/library/bb124943(v=exchg.80).aspx"));
			}
			else
			{
				commandList.Add(new ExchangeCommandInfo("ClientAccessServer", "Name", "AutodiscoverServiceInternalUri", "AutodiscoverServiceInternalUri", "http://technet.microsoft.com/en-us/library/bb125157.aspx"));
				commandList.Add(new ExchangeCommandInfo("OABVirtualDirectory", "http://technet.microsoft.com/en-us/library/bb232155.aspx"));
				commandList.Add(new ExchangeCommandInfo("WebServicesVirtualDirectory", true, "http://technet.microsoft.com/en-us/library/ee633477.aspx"));
				commandList.Add(new ExchangeCommandInfo("ActiveSyncVirtualDirectory", "http://technet.microsoft.com/en-us/library/aa998363.aspx"));
				commandList.Add(new ExchangeCommandInfo("OWAVirtualDirectory", new ExchangeCommandInfo.ExchangeCommandResultFilter(ExchangeCommandInfo.CommandOWAVirtualDirectoryFilter), "http://technet.microsoft.com/en-us/library/dd298140.aspx"));
				commandList.Add(new ExchangeCommandInfo("ECPVirtualDirectory", "http://technet.microsoft.com/en-us/library/dd876904.aspx"));
			}
		}

		public void UpdateCommandSettings(PSThreadCommand threadCommand)
		{
			string currentCommand = string.Empty;

			try
			{
                Globals.LogFile.StartSection("UpdateServiceSettings");

				// The first pass finds the last command that any server has enabled, so that the
				// log section can be closed when that command finishes. If no command is enabled,
				// nothing is updated and no notification is sent.
				ExchangeCommandInfo updateLoggedCommand = null;
				foreach (ExchangeCommandInfo commandInfo in commandList)
				{
					if (IsCommandUpdateEnabled(commandInfo.commandName))
					{
						updateLoggedCommand = commandInfo;
					}
				}

				foreach (ExchangeCommandInfo commandInfo in commandList)
				{
					if (IsCommandUpdateEnabled(commandInfo.commandName))
					{
						currentCommand = commandInfo.commandName;
						threadCommand.SendNotification(currentCommand, true);

						if (Globals.simulateExchange)
						{
							Thread.Sleep(10);
						}
						else
						{
							foreach (ExchangeServerInfo serverInfo in serverList)
							{
								ExchangeSettingInfo settingInfo = serverInfo[commandInfo.commandName];
								// A server may lack this command's setting or have it disabled. It
								// is skipped without error.
								if ((settingInfo != null) && (settingInfo.UpdateEnabled))
								{
									if (!settingInfo.UpdateUri(psConnection))
									{
										throw new Exception(settingInfo.LastErrorMessage);
									}
								}
							}
						}

						if (object.ReferenceEquals(commandInfo, updateLoggedCommand))
						{
							Globals.LogFile.EndSection(true);
							threadCommand.SendNotification(currentCommand, false, true);
						}
						else
						{
							threadCommand.SendNotification(currentCommand, false, false);
						}
					}
				}
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(currentCommand, e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = ErrorInfo.CreateMessageWithDetail(Properties.Resources.ErrorStringUpdateCommandSetting, currentCommand, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(currentCommand, newErrorInfo);
			}
		}

		public void RecycleIISAppPools(PSThreadCommand threadCommand)
		{
			// Recycling is attempted on every server even after one fails. The failures are
			// collected and reported together as a single error afterwards.
			bool errorOccured = false;

			try
			{
				Globals.LogFile.StartSection("RecycleIISAppPools");
				threadCommand.SendNotification(true);

				if (Globals.simulateExchange)
				{
					Thread.Sleep(10);
				}
				else
				{
					foreach (ExchangeServerInfo serverInfo in serverList)
					{
						if (!IISConnector.RecycleApplicationPool(exchangeApplicationPoolName, serverInfo.Name))
						{
							errorOccured = true;
						}
					}
				}

				if (!errorOccured)
				{
					Globals.LogFile.EndSection(true);
					threadCommand.SendNotification(false, true);
				}
				else
				{
					throw new ErrorInfo(Properties.Resources.ErrorStringRecycleAppPools);
				}
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = new ErrorInfo(Properties.Resources.ErrorStringRecycleAppPools, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		public void VerifyNewHostnameDNSRecord(PSThreadCommand threadCommand)
		{
			try
			{
				Globals.LogFile.StartSection("DNSVerifyHostname");
				threadCommand.SendNotification(true);

				Globals.LogFile.AppendEvent("DNS Query: " + newHostname);
				// Dns.GetHostEntry throws for a name that cannot be resolved, which the generic
				// catch reports with its message. A reply with no addresses is reported through
				// the ErrorInfo path instead.
				IPHostEntry ipEntry = Dns.GetHostEntry(newHostname);

				if ((ipEntry != null) && (ipEntry.AddressList.Length > 0))
				{
					Globals.LogFile.EndSection(true);
					threadCommand.SendNotification(false, true);
				}
				else
				{
					throw ErrorInfo.CreateMessage(Properties.Resources.ErrorStringVerifyDnsRecord, newHostname);
				}
			}
			catch (ErrorInfo e)
			{
				Globals.LogFile.AppendEvent(e);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(e);
			}
			catch (Exception e)
			{
				ErrorInfo newErrorInfo = ErrorInfo.CreateMessageWithDetail(Properties.Resources.ErrorStringVerifyDnsRecord, newHostname, e.Message);
				Globals.LogFile.AppendEvent(newErrorInfo);
				Globals.LogFile.EndSection(false);
				threadCommand.SendNotification(newErrorInfo);
			}
		}

		/// <summary>
		/// Returns the CAS array FQDN found for the first server, in server-list order, that
		/// casArrayList can map to a non-empty name. It returns null when none maps, including
		/// before ReadCASArraySettings has loaded the list.
		/// </summary>
		public string CASArrayFqdn
		{
			get
			{
				foreach (ExchangeServerInfo serverInfo in serverList)
				{
					string fqdn = casArrayList.FindServerFqdn(serverInfo.Name);
					if ((fqdn != null) && (fqdn.Length > 0))
					{
						return fqdn;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Matches names ignoring case and returns the first match. Any exception during the
		/// search, such as a server with a null name, makes it return null, just as when no server
		/// matches.
		/// </summary>
		public ExchangeServerInfo GetServerInfo(string serverName)
		{
			try
			{
				foreach (ExchangeServerInfo serverInfo in serverList)
				{
					if (serverInfo.Name.Equals(serverName, StringComparison.OrdinalIgnoreCase))
					{
						return serverInfo;
					}
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Counts every setting across all servers whose new URI has been applied. For example, two
		/// servers with three applied settings each give 6.
		/// </summary>
		public int NewUriAppliedCount
		{
			get
			{
				int countOfAppliedUris = 0;

				foreach (ExchangeServerInfo serverInfo in serverList)
				{
					foreach (ExchangeSettingInfo settingInfo in serverInfo.SettingsList)
					{
						if (settingInfo.NewUriApplied)
						{
							countOfAppliedUris = countOfAppliedUris + 1;
						}
					}
				}

				return countOfAppliedUris;
			}
		}

		/// <summary>
		/// A command counts as enabled when at least one server has a setting for it with updates
		/// enabled. UpdateCommandSettings relies on this both to choose which commands to run and
		/// to find the last one.
		/// </summary>
		public bool IsCommandUpdateEnabled(string commandName)
		{
			foreach (ExchangeServerInfo serverInfo in serverList)
			{
				ExchangeSettingInfo settingInfo = serverInfo[commandName];
				if ((settingInfo != null) && (settingInfo.UpdateEnabled))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True as soon as any server reports the new URI applied for this command, even if other
		/// servers have not applied it.
		/// </summary>
		public bool HasCommandNewUriBeenApplied(string commandName)
		{
			foreach (ExchangeServerInfo serverInfo in serverList)
			{
				ExchangeSettingInfo settingInfo = serverInfo[commandName];
				if ((settingInfo != null) && (settingInfo.NewUriApplied))
				{
					return true;
				}
			}

			return false;
		}
	}
}
