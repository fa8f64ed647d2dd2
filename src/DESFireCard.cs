using System;

namespace Garderio.PrinterSDK
{
	/// <summary>
	/// Encapsulates the functionality of the FSDKMIFARECard object from the Garderio printer driver.
	/// </summary>
	public class DESFireCard : ECardBase
	{
		/// <summary>
		/// Print card object handle.
		/// </summary>
		private FARGOPRINTERSDKLib.FSDKMIFARECard		m_objMIFARECard = null;

		/// <summary>
		/// Card ID of card encoded with the cryptography attribution bit.
		/// Use this ID for all authenticated card operations (e.g., Read, Write, Delete, etc.)
		/// </summary>
		private int					m_nCardID;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="printerName">Driver name of the printer.</param>
		/// <param name="portName">Name of the card reader port.</param>
		public DESFireCard(string printerName, string portName) : base(printerName, portName)
		{
			// The driver object is created and initialized here, so a failing Initialize throws
			// from the constructor and no usable instance is returned.
			m_objMIFARECard = new FARGOPRINTERSDKLib.FSDKMIFARECardClass();
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			m_objMIFARECard.Initialize(m_printerName, m_portName, ref fsdkStatus);
			// Only throws; a false return for FSDK_ERROR_EXCEPTION is ignored and the object is
			// still constructed.
			ConvertFSDK_ERROR(fsdkStatus);
		}
		
		/// <summary>
		/// Selects the application to use (as if it were a directory.)
		/// </summary>
		/// <param name="n24ApplicationID">Id of the application to use.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.)</returns>
		public DESFireStatusCode SelectApplication(int n24ApplicationID)
		{
			byte[]					abyCommandBuffer = new byte[4];
			DESFireStatusCode		resultStatus;

			// SelectApplication
			abyCommandBuffer[0] = 0x5A;
			// 24bit Application ID - LSB first
			abyCommandBuffer[1] = (byte)(n24ApplicationID & 0xFF);
			// Only the low 24 bits are sent; for example 0x123456 goes out as 56 34 12, and any
			// higher bits are dropped.
			abyCommandBuffer[2] = (byte)((n24ApplicationID & 0xFF00) >> 8);
			abyCommandBuffer[3] = (byte)((n24ApplicationID & 0xFF0000) >> 16);
			
			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}

		/// <summary>
		/// Gets a card value.
		/// </summary>
		/// <param name="nFileNumber">File to read.  The caller must select the application (application destructor) after authenticating
		/// with the appropriate key.</param>
		/// <param name="nValue">The value is returned in this parameters if successful.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode GetValue(int nFileNumber, out int nValue)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyReturn;
			byte[]					abyCommandBuffer = new byte[2];

			// Get Value
			abyCommandBuffer[0] = 0x6c;
			// The file number is truncated to one byte.
			abyCommandBuffer[1] = (byte)nFileNumber;

			// abyReturn is the raw reply: two status bytes, then the payload.
			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);

			// Convert
			if (abyReturn.Length == 6)
			{
				nValue = abyReturn[2];
				nValue += (abyReturn[3] << 8);
				nValue += (abyReturn[4] << 16);
				nValue += (abyReturn[5] << 24);
			}
			else
			{
				// Error
				nValue = -1;
			}
			
			return resultStatus;
		}

		/// <summary>
		/// Authenticates the caller with the given key number, which must hold the default key, all zeros.
		/// After this operation, you must select the Application again.
		/// </summary>
		/// <param name="nKeyNumber">Key - 0 for application, F for card</param>
		/// <returns></returns>
		public DESFireStatusCode Authenticate(int nKeyNumber)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyBuffer = new byte[2];
			byte[]					abyReturn;
			// Sixteen random bytes; only the first eight stay random, the last eight are
			// overwritten from the card's reply below.
			byte[]					abyRNDA = new byte[16];
			byte[]					abyCommandBuffer = new byte[17];
			System.Security.Cryptography.RNGCryptoServiceProvider		rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

			// Create a random Challenge
			// Create random number
			rng.GetBytes(abyRNDA);

			// Authenticate
			abyBuffer[0] = 0x0A;
			abyBuffer[1] = (byte)nKeyNumber;

			resultStatus = IssueCommand(abyBuffer, out abyReturn);
	
			// Fewer than ten bytes means no eight byte challenge followed the status, so the first
			// status is returned and no second frame is sent.
			if (abyReturn.Length < 10)
			{
				return resultStatus;
			}

			// Decipher the card's challenge RndB in place, then rotate it left one byte
			Buffer.BlockCopy(DecipherBlock(abyReturn, 2), 0, abyReturn, 2, 8);
			abyRNDA[8] = abyReturn[3];
			abyRNDA[9] = abyReturn[4];
			abyRNDA[10] = abyReturn[5];
			abyRNDA[11] = abyReturn[6];
			abyRNDA[12] = abyReturn[7];
			abyRNDA[13] = abyReturn[8];
			abyRNDA[14] = abyReturn[9];
			abyRNDA[15] = abyReturn[2];

			// Second frame: the 0xAF continuation code followed by the 16 prepared bytes, 17 bytes
			// in all, each eight bytes XORed with the block sent before them and deciphered.
			Buffer.BlockCopy(DecipherBlock(abyRNDA, 0), 0, abyCommandBuffer, 1, 8);
			for (int i = 0; i < 8; i++)
			{
				abyRNDA[8 + i] ^= abyCommandBuffer[1 + i];
			}
			Buffer.BlockCopy(DecipherBlock(abyRNDA, 8), 0, abyCommandBuffer, 9, 8);
			abyCommandBuffer[0] = 0xaf;

			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);

			// The card must answer with RndA rotated left one byte, enciphered.
			if (DESFireStatusCode.OperationOK == resultStatus)
			{
				byte[] abyAnswer = (abyReturn.Length >= 10) ? DecipherBlock(abyReturn, 2) : null;

				for (int i = 0; i < 8; i++)
				{
					if ((null == abyAnswer) || (abyAnswer[i] != abyRNDA[(i + 1) % 8]))
					{
						resultStatus = DESFireStatusCode.AuthenticationError;
					}
				}
			}
	
			return resultStatus;
		}

		/// <summary>
		/// Deciphers one eight byte block with the card's default key: DES with all zeros, given as
		/// the two equal halves of a TripleDES key.
		/// </summary>
		/// <param name="abyBlock">Buffer holding the block.</param>
		/// <param name="nOffset">Start of the block in the buffer.</param>
		/// <returns>The deciphered block.</returns>
		private static byte[] DecipherBlock(byte[] abyBlock, int nOffset)
		{
			byte[]					abyOutput = new byte[8];

			using (System.Security.Cryptography.TripleDES des = System.Security.Cryptography.TripleDES.Create())
			{
				des.Mode = System.Security.Cryptography.CipherMode.ECB;
				des.Padding = System.Security.Cryptography.PaddingMode.None;
				des.CreateDecryptor(new byte[16], null).TransformBlock(abyBlock, nOffset, 8, abyOutput, 0);
			}

			return abyOutput;
		}

		/// <summary>
		/// Read the card UID.
		/// </summary>
		/// <param name="inputHopper">Input hopper to use for the operation.</param>
		/// <returns>NDEF data</returns>
		public string ReadCard(InputHopper inputHopper)
		{
			string							strMADData;
			FARGOPRINTERSDKLib.FSDK_ERROR	fsdkStatus;

			// Driver errors throw; a false return for FSDK_ERROR_EXCEPTION leaves strMADData as
			// the driver set it.
			m_objMIFARECard.ReadCard((int)inputHopper, out strMADData, out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
			
			return strMADData;
		}

		/// <summary>
		/// Creates the required files in the card MIFARE application directory,
		/// then writes the NDEF data to those files.
		/// </summary>
		/// <param name="strCardHolder">The card holder name to write to the card.</param>
		/// <param name="strCardPublisher">The publisher name to write to the card.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode CreateMIFAREApplicationDirectory(string strCardHolder, string strCardPublisher)
		{
			int						nValue;
			byte[]					abyByteData;
			DESFireStatusCode		resultStatus;

			// Select 'Master' Application
			resultStatus = SelectApplication(0x0);
			
			if (DESFireStatusCode.OperationOK == resultStatus)
			{
				// Create Application
				resultStatus = CreateApplication(16777215, 0x0f, 1);
			}

			// Select Application; without it the files would go into the master application
			resultStatus = SelectApplication(16777215);
			if (DESFireStatusCode.OperationOK != resultStatus)
			{
				return resultStatus;
			}

			/*
			 * Create Files
			 */
			// Value File 0 - MIFARE Application Directory Version
			resultStatus = CreateValueFile(0, DESFireCommunicationMode.PlainCommunication, 0xEEEE, 0, 9, 3, false);

			// Std Data File 1 - CardHolder Data
			resultStatus = CreateStdDataFile(1, DESFireCommunicationMode.PlainCommunication, 0xEEEE, strCardHolder.Length);
			// A duplicate file is deleted and recreated so its size matches the new string length.
			if (DESFireStatusCode.DuplicateError == resultStatus)
			{
				// If already exists, delete and try again
				resultStatus = DeleteFile(1);

				resultStatus = CreateStdDataFile(1, DESFireCommunicationMode.PlainCommunication, 0xEEEE, strCardHolder.Length);
			}

			// Std Data File 2 - Card Publisher Data
			resultStatus = CreateStdDataFile(2, DESFireCommunicationMode.PlainCommunication, 0xEEEE, strCardPublisher.Length);
			if (DESFireStatusCode.DuplicateError == resultStatus)
			{
				// If already exists, delete and try again
				resultStatus = DeleteFile(2);

				resultStatus = CreateStdDataFile(2, DESFireCommunicationMode.PlainCommunication, 0xEEEE, strCardPublisher.Length);
			}

			// Set data file properties
			resultStatus = WriteData(1, 0, strCardHolder.Length, ConvertStringToByte(strCardHolder));

			resultStatus = WriteData(2, 0, strCardPublisher.Length, ConvertStringToByte(strCardPublisher));

			// Verify Value
			resultStatus = GetValue(0, out nValue);
			// Prints -1 when GetValue gets a reply that is not six bytes long.
			System.Console.WriteLine("MAD Version = {0}", nValue);

			// Verify MAD data
			resultStatus = ReadData(1, 0, 0, out abyByteData);
			if (abyByteData.Length != strCardHolder.Length) 
			{
				System.Console.WriteLine("Invalid card holder data!\n");
			}
			else
			{
				System.Console.WriteLine(ConvertByteToString(abyByteData));
			}

			// Verify MAD data
			resultStatus = ReadData(2, 0, 0, out abyByteData);
			if (abyByteData.Length !=  strCardPublisher.Length)
			{
				System.Console.WriteLine("Invalid CardPublisher data!\n");
			}
			else
			{
				System.Console.WriteLine(ConvertByteToString(abyByteData));
			}

			return resultStatus;
		}

		/// <summary>
		/// Gets a value MIFARE application directory information.
		/// </summary>
		/// <param name="nVersion">MIFARE application directory version</param>
		/// <param name="strCardHolder">Card holder name</param>
		/// <param name="strCardPublisher">Card publisher</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode GetMIFAREApplicationDirectoryInformation(out int nVersion, out string strCardHolder, out string strCardPublisher)
		{
			byte[]					abyByteData;
			DESFireStatusCode		resultStatus;

			nVersion = -1;
			// These defaults are returned for any value whose read fails.
			strCardHolder = strCardPublisher = "N/A";

			// Select 'Master' Application
			resultStatus = SelectApplication(0x0);
			
			// The second select is sent only if the first succeeded; otherwise the first failure
			// is returned.
			if (DESFireStatusCode.OperationOK == resultStatus)
			{
				// Select Application
				resultStatus = SelectApplication(16777215);
			}

			if (DESFireStatusCode.OperationOK == resultStatus)
			{
				// Value File 0 - MIFARE Application Directory Version
				resultStatus = GetValue(0, out nVersion);

				resultStatus = ReadData(1, 0, 0, out abyByteData);
				if (DESFireStatusCode.OperationOK == resultStatus)
				{
					strCardHolder = ConvertByteToString(abyByteData);
				}
				
				resultStatus = ReadData(2, 0, 0, out abyByteData);
				if (DESFireStatusCode.OperationOK == resultStatus)
				{
					strCardPublisher = ConvertByteToString(abyByteData);
				}
			}
			
			// Reflects only the last ReadData, or the select failure.
			return resultStatus;
		}

		/// <summary>
		/// Deletes a file.
		/// </summary>
		/// <param name="nFileNumber">File number to delete.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode DeleteFile(int nFileNumber)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[2];

			// Delete File
			abyCommandBuffer[0] = 0xDF;
			abyCommandBuffer[1] = (byte)nFileNumber;

			resultStatus = IssueCommand(abyCommandBuffer);
			
			return resultStatus;
		}
		
		/// <summary>
		/// Changes key settings.
		/// </summary>
		/// <param name="byDecipheredKeySettings">Key settings.</param>
		/// <returns></returns>
		public DESFireStatusCode ChangeKeySettings(byte[] byDecipheredKeySettings)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[9];

			// Change KeySettings
			abyCommandBuffer[0] = 0x54;						// 54 command

			// Throws if the settings array is longer than eight bytes; shorter arrays leave the
			// remaining bytes zero.
			byDecipheredKeySettings.CopyTo(abyCommandBuffer, 1);

			resultStatus = IssueCommand(abyCommandBuffer);
		
			return resultStatus;
		}

		/// <summary>
		/// Gets key settings.
		/// </summary>
		/// <param name="nKeySettings">Key settings.</param>
		/// <param name="nMaxNumberOfKeys">Maximuim keys.</param>
		/// <returns></returns>
		public DESFireStatusCode GetKeySettings(out int nKeySettings, out int nMaxNumberOfKeys)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[1];
			byte[]					abyReturn;

			// GetKeySettings
			abyCommandBuffer[0] = 0x45;

			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);

			// The reply must hold two status bytes plus settings and key count; otherwise both
			// outputs are -1.
			if ((DESFireStatusCode.OperationOK == resultStatus) && (abyReturn.Length >= 4))
			{
				nKeySettings = abyReturn[2];
				nMaxNumberOfKeys = abyReturn[3];
			}
			else
			{
				nKeySettings = -1;
				nMaxNumberOfKeys = -1;
			}

			return resultStatus;
		}

		/// <summary>
		/// Changes the key data.
		/// </summary>
		/// <param name="nKeyNumber">Key # to change.</param>
		/// <param name="byDecipheredKeyData">Key data.</param>
		/// <returns></returns>
		public DESFireStatusCode ChangeKey(int nKeyNumber, byte[] byDecipheredKeyData)
		{
			DESFireStatusCode		resultStatus;
			// Two header bytes plus up to 24 key bytes; a longer array throws, a shorter one is
			// padded with zeros.
			byte[]					abyCommandBuffer = new byte[26];

			// Change Key
			abyCommandBuffer[0] = 0xC4;
			abyCommandBuffer[1] = (byte)nKeyNumber;

			byDecipheredKeyData.CopyTo(abyCommandBuffer, 2);

			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}

		/// <summary>
		/// Gets the key version.
		/// </summary>
		/// <param name="nKeyNumber">key number to get.</param>
		/// <param name="nKeyVersion">Key Version.</param>
		/// <returns></returns>
		public DESFireStatusCode GetKeyVersion(int nKeyNumber, out int nKeyVersion)
		{
			DESFireStatusCode				resultStatus;
			byte[]							abyCommandBuffer = new byte[2];
			byte[]							abyReturn;

			// Get KeyVersion
			abyCommandBuffer[0] = 0x64;
			abyCommandBuffer[1] = (byte)nKeyNumber;

			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);

			// Byte 2 of the reply holds the version; a short or failed reply gives -1.
			if ((DESFireStatusCode.OperationOK == resultStatus) && (abyReturn.Length >= 3))
			{
				nKeyVersion = abyReturn[2];
			}
			else
			{
				nKeyVersion = -1;
			}

			return resultStatus;
		}

		/// <summary>
		/// Creates application.
		/// </summary>
		/// <param name="n24ApplicationID">Application ID.</param>
		/// <param name="nKeySettings">Key settings.</param>
		/// <param name="nNumberOfKeys">Number of keys.</param>
		/// <returns></returns>
		public DESFireStatusCode CreateApplication(int n24ApplicationID, int nKeySettings, int nNumberOfKeys)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[6];

			// Create Application
			abyCommandBuffer[0] = 0xCA;
			// 24bit Application ID - LSB first
			abyCommandBuffer[1] = (byte)(n24ApplicationID & 0xFF);
			abyCommandBuffer[2] = (byte)((n24ApplicationID & 0xFF00) >> 8);
			abyCommandBuffer[3] = (byte)((n24ApplicationID & 0xFF0000) >> 16);
			// Key Settings
			abyCommandBuffer[4] = (byte)nKeySettings;
			// Number of Keys
			abyCommandBuffer[5] = (byte)nNumberOfKeys;

			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}

		/// <summary>
		/// Converts a string to a byte array.
		/// </summary>
		/// <param name="strInput">String to convert.</param>
		/// <returns>Byte array of the string.</returns>
		private byte[] ConvertStringToByte(string strInput) 
		{
			System.Text.ASCIIEncoding		coder = new System.Text.ASCIIEncoding();
			// Counts the bytes ASCII produces; ASCIIEncoding turns each character into one byte,
			// so this equals the string length.
			int								nNumberOfChars = coder.GetByteCount(strInput.ToCharArray(), 0, strInput.Length);
			byte[]							byOutput = new byte[nNumberOfChars];

			coder.GetBytes(strInput, 0, strInput.Length, byOutput, 0);
			
			return byOutput;
		}

		/// <summary>
		/// Converts a byte array to a string.
		/// </summary>
		/// <param name="byInput">Byte array to convert.</param>
		/// <returns>Converted string.</returns>
		private string ConvertByteToString(byte[] byInput) 
		{
			System.Text.ASCIIEncoding		coder = new System.Text.ASCIIEncoding();
			// Non-ASCII bytes come back as replacement characters, so the round trip is exact only
			// for ASCII data.
			string							strOutput = coder.GetString(byInput);
			
			return strOutput;
		}

		/// <summary>
		/// Appends the payload of a returned frame to a buffer.
		/// </summary>
		/// <param name="abyFrame">Frame returned from the card.</param>
		/// <param name="nFrameOffset">Start of the payload in the frame.</param>
		/// <param name="abyBuffer">Buffer to append to.</param>
		/// <param name="nTotalData">Amount of data already in the buffer; updated on success.</param>
		/// <returns>True if the payload fit into the buffer.</returns>
		private static bool AppendFrame(byte[] abyFrame, int nFrameOffset, byte[] abyBuffer, ref int nTotalData)
		{
			// Negative when the frame is shorter than the offset, for example a one byte status
			// reply.
			int nCount = abyFrame.Length - nFrameOffset;

			// Refuses rather than truncates when the payload would overflow the buffer, leaving
			// nTotalData unchanged.
			if ((nCount < 0) || (nCount > abyBuffer.Length - nTotalData))
			{
				return false;
			}

			Buffer.BlockCopy(abyFrame, nFrameOffset, abyBuffer, nTotalData, nCount);
			nTotalData += nCount;
			return true;
		}

		/// <summary>
		/// Writes data to a card file.
		/// </summary>
		/// <param name="nFileNumber">File to write to.</param>
		/// <param name="nOffset">Offset from the start of the file to begin writing.</param>
		/// <param name="nLength">Amount of data to write.</param>
		/// <param name="byteData">Data buffer to write.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode WriteData(int nFileNumber, int nOffset, int nLength, byte[] byteData)
		{
			DESFireStatusCode		resultStatus;
			int						nTotalData = 0;
			byte[]					abyCommandBuffer;
			int						nPacketSize;

			// The first frame carries at most 52 data bytes behind its 8 byte header, 60 bytes in
			// all.
			if (nLength > 52)
			{
				nPacketSize = 52;
			}
			else
			{
				nPacketSize = nLength;
			}

			abyCommandBuffer = new byte[nPacketSize + 8];

			// Write
			abyCommandBuffer[0] = 0x3D;
			abyCommandBuffer[1] = (byte)nFileNumber;
			abyCommandBuffer[2] = (byte)(nOffset & 0xFF);
			abyCommandBuffer[3] = (byte)((nOffset & 0xFF00) >> 8);
			abyCommandBuffer[4] = (byte)((nOffset & 0xFF0000) >> 16);
			// The header always declares the full nLength, not just this frame's share.
			abyCommandBuffer[5] = (byte)(nLength & 0xFF);
			abyCommandBuffer[6] = (byte)((nLength & 0xFF00) >> 8);
			abyCommandBuffer[7] = (byte)((nLength & 0xFF0000) >> 16);
			// Throws if byteData holds fewer than nPacketSize bytes.
			Buffer.BlockCopy(byteData, 0, abyCommandBuffer, 8, nPacketSize);
			nTotalData += nPacketSize;
	
			resultStatus = IssueCommand(abyCommandBuffer);
		
			// Write Remaining of Command
			if ((nTotalData != nLength) && (DESFireStatusCode.AdditionalFrame == resultStatus))
			{	
				// Continuation frames are 0xAF plus up to 59 data bytes, 60 bytes in all. For 200
				// bytes: 52 first, then 59, 59, and a final 30.
				abyCommandBuffer = new byte[60];
				abyCommandBuffer[0] = 0xAF;

				while (((nLength - nTotalData) > 59) && (DESFireStatusCode.AdditionalFrame == resultStatus))
				{
					Buffer.BlockCopy(byteData, nTotalData, abyCommandBuffer, 1, 59);

					// A frame that fails ends the write, and its status is returned.
					resultStatus = IssueCommand(abyCommandBuffer);
					
					nTotalData += 59;
				}
				if (((nLength - nTotalData) > 0) && (DESFireStatusCode.AdditionalFrame == resultStatus))
				{
					abyCommandBuffer = new byte[1 + (nLength - nTotalData)];
					abyCommandBuffer[0] = 0xAF;

					Buffer.BlockCopy(byteData, nTotalData, abyCommandBuffer, 1, (nLength - nTotalData));	

					resultStatus = IssueCommand(abyCommandBuffer);
				}				
			}
			return resultStatus;
		}
		
		/// <summary>
		/// Reads data from a card file.
		/// </summary>
		/// <param name="nFileNumber">Card file to read.</param>
		/// <param name="nOffset">Offset from the start of the file to begin reading at.</param>
		/// <param name="nLength">Amount to read.</param>
		/// <param name="byteData">Output buffer read.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		public DESFireStatusCode ReadData(int nFileNumber, int nOffset, int nLength, out byte[] byteData)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[8];
			byte[]					abyReturn;
			// Replies beyond 4096 bytes make AppendFrame fail, and the read reports
			// IllegalCommandCode.
			byte[]					abyTempBuffer = new byte[4096];				// Maximum amount of data we will expect to return
			byte[]					abyReturnFrameCommand = new byte[1];
			int						nTotalData = 0;
			int						nReturnOffset;

			// Get frame command
			abyReturnFrameCommand[0] = 0xAF;

			// Issue Command
			abyCommandBuffer[0] = 0xBD;
			abyCommandBuffer[1] = (byte)nFileNumber;
			abyCommandBuffer[2] = (byte)(nOffset & 0xFF);
			abyCommandBuffer[3] = (byte)((nOffset & 0xFF00) >> 8);
			abyCommandBuffer[4] = (byte)((nOffset & 0xFF0000) >> 16);
			abyCommandBuffer[5] = (byte)(nLength & 0xFF);
			abyCommandBuffer[6] = (byte)((nLength & 0xFF00) >> 8);
			abyCommandBuffer[7] = (byte)((nLength & 0xFF0000) >> 16);

			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);

			if ((DESFireStatusCode.OperationOK == resultStatus) || (DESFireStatusCode.AdditionalFrame == resultStatus))
			{
				// Each reply frame starts with two status bytes that are skipped.
				nReturnOffset = 2;

				if (!AppendFrame(abyReturn, nReturnOffset, abyTempBuffer, ref nTotalData))
				{
					// IllegalCommandCode is reused to signal overflow; it also ends the
					// continuation loop below.
					resultStatus = DESFireStatusCode.IllegalCommandCode;
				}

				// Keeps asking with 0xAF while the card reports more frames; any other status ends
				// the loop.
				while (DESFireStatusCode.AdditionalFrame == resultStatus)
				{
					resultStatus = IssueCommand(abyReturnFrameCommand, out abyReturn);
					if ((DESFireStatusCode.OperationOK == resultStatus) || (DESFireStatusCode.AdditionalFrame == resultStatus))
					{
						if (!AppendFrame(abyReturn, nReturnOffset, abyTempBuffer, ref nTotalData))
						{
							resultStatus = DESFireStatusCode.IllegalCommandCode;
						}
					}
				}
			}

			// Create return array
			byteData = new byte[nTotalData];
			if ((DESFireStatusCode.OperationOK == resultStatus) || (DESFireStatusCode.AdditionalFrame == resultStatus))
			{
				Buffer.BlockCopy(abyTempBuffer, 0, byteData, 0, nTotalData);
			}

			return resultStatus;
		}

		/// <summary>
		/// Gets application IDs.
		/// </summary>
		/// <param name="byApplicationIDs">Array of application IDs from card.  Note each ID is 3 bytes.</param>
		/// <returns></returns>
		public DESFireStatusCode GetApplicationIDs(out byte[] byApplicationIDs)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer= new byte[1];
			byte[]					abyReturn;
			// Room for 26 three byte IDs; a longer list fails with IllegalCommandCode.
			byte[]					abyTempBuffer = new byte[26 * 3];			// 26 applications x 3 bytes/app
			byte[]					abyReturnFrameCommand = new byte[1];
			int						nTotalData = 0;
			int						nReturnOffset;

			// Get frame command
			abyReturnFrameCommand[0] = 0xAF;

			// Issue Command
			abyCommandBuffer[0] = 0x6a;

			resultStatus = IssueCommand(abyCommandBuffer, out abyReturn);
			nReturnOffset = 2;
			if ((DESFireStatusCode.OperationOK == resultStatus) || (DESFireStatusCode.AdditionalFrame == resultStatus))
			{
				if (!AppendFrame(abyReturn, nReturnOffset, abyTempBuffer, ref nTotalData))
				{
					resultStatus = DESFireStatusCode.IllegalCommandCode;
				}

				// Only one continuation frame is requested.
				if (DESFireStatusCode.AdditionalFrame == resultStatus)
				{
					resultStatus = IssueCommand(abyReturnFrameCommand, out abyReturn);
					if (!AppendFrame(abyReturn, nReturnOffset, abyTempBuffer, ref nTotalData))
					{
						resultStatus = DESFireStatusCode.IllegalCommandCode;
					}
				}
			}

			// Create return array
			byApplicationIDs = new byte[nTotalData];
			// Unlike ReadData, collected bytes are copied even when the final status is an error.
			if (0 != nTotalData)
			{
				Buffer.BlockCopy(abyTempBuffer, 0, byApplicationIDs, 0, nTotalData);
			}

			return resultStatus;
		}

		/// <summary>
		/// Formats the card.
		/// </summary>
		/// <returns></returns>
		public DESFireStatusCode FormatPICC()
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[1];

			// Format PICC
			abyCommandBuffer[0] = 0xFC;

			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}
	
		/// <summary>
		/// Gets version information.
		/// </summary>
		/// <param name="HardwareVersionInformation">Hardware version.</param>
		/// <param name="SoftwareVersionInformation">Software version.</param>
		/// <param name="byUID">Card UID.</param>
		/// <param name="byBatchID">Batch ID.</param>
		/// <param name="nProductionWeek">Production week.</param>
		/// <param name="nProductionYear">Production year.</param>
		/// <returns></returns>
		public DESFireStatusCode GetVersion(out DESFireVersionInformation HardwareVersionInformation, 
			out DESFireVersionInformation SoftwareVersionInformation,
			out byte[] byUID,
			out byte[] byBatchID,
			out int nProductionWeek,
			out int nProductionYear)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[1];
			byte[]					abyCommandFrameBuffer = new byte[1];
			byte[]					byReturn;

			// Issue Command
			// Get HW VersionInformation
			abyCommandBuffer[0] = 0x60;
			abyCommandFrameBuffer[0] = 0xAF;

			resultStatus = IssueCommand(abyCommandBuffer, out byReturn);
			HardwareVersionInformation = new DESFireVersionInformation();
			SoftwareVersionInformation = new DESFireVersionInformation();
			// Outputs are allocated before any check, so callers always get non-null arrays,
			// zeroed if the reply was short or failed.
			byUID = new byte[7];
			byBatchID = new byte[5];
			nProductionWeek = 0;
			nProductionYear = 0;

			// The first two frames must report AdditionalFrame and carry seven bytes after the two
			// status bytes; the third must end with OperationOK.
			if ((DESFireStatusCode.AdditionalFrame == resultStatus) && (byReturn.Length >= 9))
			{
				HardwareVersionInformation.byVendorID = byReturn[2];
				HardwareVersionInformation.byType = byReturn[3];
				HardwareVersionInformation.bySubType = byReturn[4];
				HardwareVersionInformation.byMajorVersion = byReturn[5];
				HardwareVersionInformation.byMinorVersion = byReturn[6];
				HardwareVersionInformation.byStorageSize = byReturn[7];
				HardwareVersionInformation.byProtocolType = byReturn[8];

				// Get SW Version Information				
				resultStatus = IssueCommand(abyCommandFrameBuffer, out byReturn);
				if ((DESFireStatusCode.AdditionalFrame == resultStatus) && (byReturn.Length >= 9))
				{
					SoftwareVersionInformation.byVendorID = byReturn[2];
					SoftwareVersionInformation.byType = byReturn[3];
					SoftwareVersionInformation.bySubType = byReturn[4];
					SoftwareVersionInformation.byMajorVersion = byReturn[5];
					SoftwareVersionInformation.byMinorVersion = byReturn[6];
					SoftwareVersionInformation.byStorageSize = byReturn[7];
					SoftwareVersionInformation.byProtocolType = byReturn[8];

					// Get Serial Number
					resultStatus = IssueCommand(abyCommandFrameBuffer, out byReturn);
					if ((DESFireStatusCode.OperationOK == resultStatus) && (byReturn.Length >= 16))
					{
						// UID
						Buffer.BlockCopy(byReturn, 2, byUID, 0, 7);

						// Batch ID
						Buffer.BlockCopy(byReturn, 9, byBatchID, 0, 5);

						// Production Week and Year
						nProductionWeek = byReturn[14];
						nProductionYear = byReturn[15];
					}

				}
			}
			return resultStatus;
		}

		/// <summary>
		/// Creates a value file.
		/// </summary>
		/// <param name="nFileNumber">Card file number to create.</param>
		/// <param name="eCommunicationMode">Communications mode.</param>
		/// <param name="nAccessRights">Rights.</param>
		/// <param name="nLowerLimit">Lower limit of the value.</param>
		/// <param name="nUpperLimit">Upper limit.</param>
		/// <param name="nInitialValue">Inital value.</param>
		/// <param name="bLimitedCreditEnabled">True if this is a credit card, false if it is not.</param>
		/// <returns></returns>
		public DESFireStatusCode CreateValueFile(int nFileNumber, DESFireCommunicationMode eCommunicationMode, int nAccessRights, int nLowerLimit, int nUpperLimit, int nInitialValue, bool bLimitedCreditEnabled)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[18];

			// Create Value File
			abyCommandBuffer[0] = 0xCC;
			abyCommandBuffer[1] = (byte)nFileNumber;
			abyCommandBuffer[2] = (byte)eCommunicationMode;
			abyCommandBuffer[3] = (byte)(nAccessRights & 0xFF);
			abyCommandBuffer[4] = (byte)((nAccessRights & 0xFF00) >> 8);
			abyCommandBuffer[5] = (byte)(nLowerLimit & 0xFF);
			abyCommandBuffer[6] = (byte)((nLowerLimit & 0xFF00) >> 8);
			abyCommandBuffer[7] = (byte)((nLowerLimit & 0xFF0000) >> 16);
			// The long mask makes the expression long, so negative limits still yield their top
			// byte; -1 sends FF FF FF FF.
			abyCommandBuffer[8] = (byte)((nLowerLimit & 0xFF000000L) >> 24);
			abyCommandBuffer[9] = (byte)(nUpperLimit & 0xFF);
			abyCommandBuffer[10] = (byte)((nUpperLimit & 0xFF00) >> 8);
			abyCommandBuffer[11] = (byte)((nUpperLimit & 0xFF0000) >> 16); 
			abyCommandBuffer[12] = (byte)((nUpperLimit & 0xFF000000L) >> 24);
			abyCommandBuffer[13] = (byte)(nInitialValue & 0xFF);
			abyCommandBuffer[14] = (byte)((nInitialValue & 0xFF00) >> 8);
			abyCommandBuffer[15] = (byte)((nInitialValue & 0xFF0000) >> 16); 
			abyCommandBuffer[16] = (byte)((nInitialValue & 0xFF000000L) >> 24);
			// Byte 17 is written as 1 or 0 only.
			if (bLimitedCreditEnabled)
			{
				abyCommandBuffer[17] = 0x01;
			}
			else
			{
				abyCommandBuffer[17] = 0x00;
			}

			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}

		/// <summary>
		/// Create a standard data file.
		/// </summary>
		/// <param name="nFileNumber">Card file number to create.</param>
		/// <param name="eCommunicationMode">Communications mode.</param>
		/// <param name="nAccessRights">Rights.</param>
		/// <param name="nSize">Size of the file.</param>
		/// <returns></returns>
		public DESFireStatusCode CreateStdDataFile(int nFileNumber, DESFireCommunicationMode eCommunicationMode, int nAccessRights, int nSize)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[8];

			// CreateStdDataFile
			abyCommandBuffer[0] = 0xCD;
			abyCommandBuffer[1] = (byte)nFileNumber;
			abyCommandBuffer[2] = (byte)eCommunicationMode;
			abyCommandBuffer[3] = (byte)(nAccessRights & 0xFF);
			abyCommandBuffer[4] = (byte)((nAccessRights & 0xFF00) >> 8);
			abyCommandBuffer[5] = (byte)(nSize & 0xFF);
			abyCommandBuffer[6] = (byte)((nSize & 0xFF00) >> 8);
			abyCommandBuffer[7] = (byte)((nSize & 0xFF0000) >> 16);

			resultStatus = IssueCommand(abyCommandBuffer);

			return resultStatus;
		}
		
		/// <summary>
		/// Deletes a card application.
		/// </summary>
		/// <param name="n24ApplicationID">Application number to delete.</param>
		/// <returns></returns>
		public DESFireStatusCode DeleteApplication(int n24ApplicationID)
		{
			DESFireStatusCode		resultStatus;
			byte[]					abyCommandBuffer = new byte[4];
			
			abyCommandBuffer[0] = 0xDA;
			abyCommandBuffer[1] = (byte)(n24ApplicationID & 0xFF);
			abyCommandBuffer[2] = (byte)((n24ApplicationID & 0xFF00) >> 8);
			abyCommandBuffer[3] = (byte)((n24ApplicationID & 0xFF0000) >> 16);

			resultStatus = IssueCommand(abyCommandBuffer);

			// authentication with key 0, once the delete succeeded
			if (DESFireStatusCode.OperationOK == resultStatus)
			{
				resultStatus = Authenticate(0x0);
			}

			return resultStatus;
		}

		/// <summary>
		/// Gets the UID from the card.
		/// </summary>
		/// <param name="byteTG">Returned value, unused.</param>
		/// <param name="byteUID">Returned UID value.</param>
		/// <param name="byteSAK">Returned value, unused.</param>
		/// <param name="byteFSDI_CID">Returned value, unsed.</param>
		/// <param name="byteDSIE_DSRE">Returned value, unused.</param>
		/// <param name="byteATS">Returned value, unused.</param>
		/// <returns></returns>
		public bool GetFirstCard(out byte[] byteTG, out byte[] byteUID, out byte byteSAK, out byte byteFSDI_CID, out byte byteDSIE_DSRE, out byte[] byteATS)
		{
			byte			byte0;
			byte[]			byteCommandLine = new Byte[3];

			// Sent straight to the reader, without the 0xE4 wrapper IssueCommand adds.
			byteCommandLine[0] = 0xe2;
			byteCommandLine[1] = 0x3;
			byteCommandLine[2] = 0x22;
			byte[]			byteReturn;

			byteReturn = IssueReaderCommand(byteCommandLine);
			byteTG = new byte[2];
			byteUID = new byte[7];
			byteATS = new byte[6];
			byteSAK = 0;
			byteFSDI_CID = 0;
			byteDSIE_DSRE = 0;
			bool				bScanReturn = false;

			// An empty reply returns false with all outputs zeroed.
			if (byteReturn.Length >= 1)
			{
				byte0 = byteReturn[0];

				switch (byte0)
				{
					case 0x00:
					{
						// True means only that a card was reported; the outputs stay zero unless
						// the reply has the 0x8A layout and at least 16 bytes.
						bScanReturn = true;
						Console.WriteLine("Found Card");

						if (byteReturn.Length < 3)
						{
							Console.WriteLine("Unsupported card information");
							break;
						}

						byte0 = byteReturn[2];
						switch (byte0)
						{
							case (byte)0x8a: 
								// UID cards
								if (byteReturn.Length < 16)
								{
									Console.WriteLine("Unsupported card information{0}", byteReturn[2]);
									break;
								}

								byteTG[0] = byteReturn[4];
								byteTG[1] = byteReturn[5];

								byteUID[0] = byteReturn[6];
								byteUID[1] = byteReturn[7];
								byteUID[2] = byteReturn[8];
								byteUID[3] = byteReturn[9];
								byteUID[4] = byteReturn[10];
								byteUID[5] = byteReturn[11];
								byteUID[6] = byteReturn[12];

								byteSAK = byteReturn[13];

								byteFSDI_CID = byteReturn[14];
								// The low four bits become the card ID that IssueCommand puts into
								// every later wrapper, so this call must come before card
								// commands.
								m_nCardID = byteFSDI_CID & 0xF;

								// Taken from the second-to-last byte, which depends on the reply
								// length rather than a fixed offset.
								byteDSIE_DSRE = byteReturn[byteReturn.Length - 2];

								byteATS[0] = byteReturn[15];
								
								// ATS byte 0 is the length; copying stops at that length, at six
								// bytes, or at the end of the reply, whichever comes first.
								for (int i = 1; (i < byteATS[0]) && (i < byteATS.Length) && (15 + i < byteReturn.Length); i++)
								{
									byteATS[i] = byteReturn[15 + i];
								}
								break;

							default:
								Console.WriteLine("Unsupported card information{0}", byteReturn[2]);
								break;
						}
	
						break;
					}

					case 0xfb:
					{
						Console.WriteLine("No Card Found");
						break;
					}

					default:
					{
						Console.WriteLine("Unknown problem{0}", byte0);
						break;
					}
				}

				Console.WriteLine("Test");
			}

			return bScanReturn;
		}

		/// <summary>
		/// Issues a card operation command.
		/// </summary>
		/// <param name="byteCommandBuffer">Command buffer to send.</param>
		/// <param name="byteReturn">Output buffer returned from the card.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		private DESFireStatusCode IssueCommand(byte[] byteCommandBuffer, out byte[] byteReturn)
		{
			// Wraps the card command behind a four byte reader header carrying the card ID set by
			// GetFirstCard (0 until then).
			byte[]					byteIntermediateCommand = new byte[byteCommandBuffer.Length+4];

			byteIntermediateCommand[0] = 0xe4;
			byteIntermediateCommand[1] = 0x10;
			byteIntermediateCommand[2] = (byte)m_nCardID;
			byteIntermediateCommand[3] = 0x00;

			byteCommandBuffer.CopyTo(byteIntermediateCommand, 4);

			byteReturn = IssueReaderCommand(byteIntermediateCommand);

			DESFireStatusCode		resultStatus;

			// An empty reply maps to IllegalCommandCode.
			if (0 == byteReturn.Length)
			{
				resultStatus = DESFireStatusCode.IllegalCommandCode;
			}
			else if (1 == byteReturn.Length)
			{
				// Status is read big endian from the first two bytes; a lone byte is treated as
				// the high byte with a zero low byte.
				resultStatus = (DESFireStatusCode)(byteReturn[0] << 8);
			}
			else
			{
				resultStatus = (DESFireStatusCode)((byteReturn[0] << 8) + byteReturn[1]);
			}

			return resultStatus;
		}

		/// <summary>
		/// Issues a card operation command.
		/// </summary>
		/// <param name="byteCommandBuffer">Command buffer to send.</param>
		/// <returns>Status of the active card operation.  (Not Garderio status.</returns>
		private DESFireStatusCode IssueCommand(byte[] byteCommandBuffer)
		{
			byte[]					byteReturn;
			DESFireStatusCode		resultStatus;

			resultStatus = IssueCommand(byteCommandBuffer, out byteReturn);

			return resultStatus;
		}

		/// <summary>
		/// Talks to the reader over the existing COM port, in order to perform the requested command.
		/// </summary>
		/// <param name="byteReaderCommandBuffer">Reader command to process.</param>
		/// <returns>Data returned from the reder.</returns>
		private byte[] IssueReaderCommand(byte[] byteReaderCommandBuffer)
		{
 			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus;
			Array								returnPackage = null;	

			m_objMIFARECard.SendAPDU(byteReaderCommandBuffer, out returnPackage, out fsdkStatus);
			// Throws on driver errors; on FSDK_ERROR_EXCEPTION the cast below runs on whatever
			// came back, possibly null.
			ConvertFSDK_ERROR(fsdkStatus);

			return (byte[])returnPackage;
		}

		/// <summary>
		/// Close the connection to the printer.  This method is defined in the GarderioPrinterSDK assembly.
		/// This routine is implemented at a Garderio printer driver.  The Card object must be released before
		/// the printer can be accessed.
		/// </summary>
		public override void Close()
		{
			FARGOPRINTERSDKLib.FSDK_ERROR		fsdkStatus = new FARGOPRINTERSDKLib.FSDK_ERROR();

			// Must be called so the driver releases the card object before the printer can be used
			// again.
			m_objMIFARECard.Close(out fsdkStatus);
			ConvertFSDK_ERROR(fsdkStatus);
		}
	}
}
