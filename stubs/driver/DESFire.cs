// Stand-in for the card printer driver's COM library and the printer behind it: the DESFire
// card that the MIFARE reader's SendAPDU reaches. Every key is the default all-zero DES key; of the
// cryptography, only the native authentication (0A) is done.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Garderio.PrinterSDK;

namespace FARGOPRINTERSDKLib
{
	/// <summary>
	/// The DESFire chip of a card: applications by 24-bit ID, each with its keys and files.
	/// </summary>
	internal class DESFireChip
	{
		/// <summary>
		/// An application: key settings, a version per key, and files by number.
		/// </summary>
		private class Application
		{
			internal byte KeySettings;
			internal byte[] KeyVersions;
			internal Dictionary<int, CardFile> Files = new Dictionary<int, CardFile>();
		}

		/// <summary>
		/// A file: a standard data file holds Data, a value file holds Value and no Data.
		/// </summary>
		private class CardFile
		{
			internal byte[] Data;
			internal int Value;
		}

		/// <summary>
		/// Most data bytes in one reply frame of ReadData.
		/// </summary>
		private const int DataFrameSize = 59;

		/// <summary>
		/// Most application IDs in one reply frame of GetApplicationIDs, three bytes each.
		/// </summary>
		private const int IDFrameSize = 19 * 3;

		/// <summary>
		/// Shortest frame of each command that takes arguments.
		/// </summary>
		private static readonly Dictionary<byte, int> s_minimumLengths = new Dictionary<byte, int>
		{
			{ 0x5A, 4 }, { 0xCA, 6 }, { 0xDA, 4 }, { 0xCD, 8 }, { 0xCC, 18 }, { 0xDF, 2 }, { 0x3D, 8 },
			{ 0xBD, 8 }, { 0x6C, 2 }, { 0x0A, 2 }, { 0x54, 2 }, { 0xC4, 2 }, { 0x64, 2 }
		};

		/// <summary>
		/// Hardware version: vendor, type, subtype, major, minor, storage size, protocol.
		/// </summary>
		private static readonly byte[] s_hardwareVersion = { 0x04, 0x01, 0x01, 0x01, 0x00, 0x18, 0x05 };

		/// <summary>
		/// Software version, in the same layout.
		/// </summary>
		private static readonly byte[] s_softwareVersion = { 0x04, 0x01, 0x01, 0x01, 0x04, 0x18, 0x05 };

		/// <summary>
		/// Batch number, production week and production year.
		/// </summary>
		private static readonly byte[] s_production = { 0xBA, 0x55, 0x00, 0x00, 0x01, 0x12, 0x26 };

		/// <summary>
		/// ATS: its length, then the interface bytes.
		/// </summary>
		private static readonly byte[] s_ats = { 0x06, 0x75, 0x77, 0x81, 0x02, 0x80 };

		/// <summary>
		/// The key of every key number: the default DES key, all zeros, as two equal halves of a TripleDES key.
		/// </summary>
		private static readonly byte[] s_key = new byte[16];

		/// <summary>
		/// The 7-byte UID.
		/// </summary>
		private readonly byte[] m_uid = new byte[7];

		/// <summary>
		/// The applications; the master application 0 is always there.
		/// </summary>
		private readonly Dictionary<int, Application> m_applications = new Dictionary<int, Application>();

		/// <summary>
		/// ID of the selected application.
		/// </summary>
		private int m_selected = 0;

		/// <summary>
		/// What the next additional frame (AF) continues; null when nothing is pending.
		/// </summary>
		private Func<byte[], byte[]> m_continuation = null;

		/// <summary>
		/// Constructor: an empty card with the master application alone.
		/// </summary>
		/// <param name="serialNumber">The card's serial number as hex text.</param>
		internal DESFireChip(string serialNumber)
		{
			byte[] serial = Convert.FromHexString(serialNumber);

			Array.Copy(serial, m_uid, Math.Min(serial.Length, m_uid.Length));
			m_applications[0] = new Application { KeySettings = 0x0F, KeyVersions = new byte[1] };
		}

		/// <summary>
		/// Answers a reader frame: E2 03 22 looks for the card, E4 10 CID 00 carries a card command.
		/// No card gives the single byte FB.
		/// </summary>
		/// <returns>The reply, or null for a frame the reader does not know.</returns>
		internal static byte[] Reply(Card card, byte[] frame)
		{
			bool getFirstCard = frame.Length == 3 && frame[0] == 0xE2 && frame[1] == 0x03 && frame[2] == 0x22;
			bool cardCommand = frame.Length > 4 && frame[0] == 0xE4 && frame[1] == 0x10 && frame[3] == 0x00;

			if (!getFirstCard && !cardCommand)
			{
				return null;
			}
			if (card == null)
			{
				return new byte[] { 0xFB };
			}
			return getFirstCard ? card.DESFire.FirstCard() : card.DESFire.Command(frame.Skip(4).ToArray());
		}

		/// <summary>
		/// The reply to GetFirstCard: status, length, 8A, card count, TG, UID, SAK, FSDI/CID,
		/// ATS, DSI/DSR and a closing byte. The card ID (the low nibble of FSDI/CID) is 0.
		/// </summary>
		private byte[] FirstCard()
		{
			List<byte> reply = new List<byte> { 0x00, 0x00, 0x8A, 0x01, 0x44, 0x03 };

			reply.AddRange(m_uid);
			reply.AddRange(new byte[] { 0x20, 0x80 });
			reply.AddRange(s_ats);
			reply.AddRange(new byte[] { 0x00, 0x00 });
			reply[1] = (byte)(reply.Count - 2);
			return reply.ToArray();
		}

		/// <summary>
		/// A card reply: 00, the status, then the data.
		/// </summary>
		private static byte[] Answer(DESFireStatusCode status, params byte[] data)
		{
			return new byte[] { 0x00, (byte)status }.Concat(data).ToArray();
		}

		/// <summary>
		/// A 24-bit value, least significant byte first.
		/// </summary>
		private static int Read24(byte[] command, int offset)
		{
			return command[offset] | (command[offset + 1] << 8) | (command[offset + 2] << 16);
		}

		/// <summary>
		/// Sends data in frames: AF while more follow, 00 on the last; AF alone asks for the next frame.
		/// </summary>
		private byte[] SendFrames(byte[] data, int frameSize)
		{
			if (data.Length <= frameSize)
			{
				return Answer(DESFireStatusCode.OperationOK, data);
			}
			m_continuation = frame => SendFrames(data.Skip(frameSize).ToArray(), frameSize);
			return Answer(DESFireStatusCode.AdditionalFrame, data.Take(frameSize).ToArray());
		}

		/// <summary>
		/// Writes the data bytes of a frame into a file: AF until the declared length has arrived, then 00.
		/// </summary>
		private byte[] WriteFrames(byte[] file, int offset, int remaining, byte[] frame, int dataStart)
		{
			int count = frame.Length - dataStart;

			if (count > remaining)
			{
				return Answer(DESFireStatusCode.LengthError);
			}
			Array.Copy(frame, dataStart, file, offset, count);
			if (count == remaining)
			{
				return Answer(DESFireStatusCode.OperationOK);
			}
			m_continuation = next => WriteFrames(file, offset + count, remaining - count, next, 1);
			return Answer(DESFireStatusCode.AdditionalFrame);
		}

		/// <summary>
		/// Enciphers one eight byte block with the key.
		/// </summary>
		private static byte[] Encipher(byte[] block, int offset)
		{
			using (TripleDES des = TripleDES.Create())
			{
				byte[] output = new byte[8];

				des.Mode = CipherMode.ECB;
				des.Padding = PaddingMode.None;
				des.CreateEncryptor(s_key, null).TransformBlock(block, offset, 8, output, 0);
				return output;
			}
		}

		/// <summary>
		/// The second step of the native authentication. The frame holds AF, D(RndA) and D(RndB' XOR D(RndA)),
		/// RndB' being RndB rotated left one byte; the answer is E(RndA'), RndA rotated left one byte.
		/// </summary>
		private static byte[] Authenticate(byte[] rndB, byte[] frame)
		{
			if (frame.Length != 17)
			{
				return Answer(DESFireStatusCode.LengthError);
			}
			byte[] rndA = Encipher(frame, 1);
			byte[] rotatedB = Encipher(frame, 9).Select((b, i) => (byte)(b ^ frame[1 + i])).ToArray();

			if (!rotatedB.SequenceEqual(rndB.Skip(1).Append(rndB[0])))
			{
				return Answer(DESFireStatusCode.AuthenticationError);
			}
			return Answer(DESFireStatusCode.OperationOK, Encipher(rndA.Skip(1).Append(rndA[0]).ToArray(), 0));
		}

		/// <summary>
		/// Answers a DESFire command.
		/// </summary>
		private byte[] Command(byte[] command)
		{
			Func<byte[], byte[]> continuation = m_continuation;
			Application application = m_applications[m_selected];
			CardFile file = null;

			m_continuation = null;
			if (command[0] == 0xAF)
			{
				return continuation == null ? Answer(DESFireStatusCode.IllegalCommandCode) : continuation(command);
			}
			if (command.Length < s_minimumLengths.GetValueOrDefault(command[0], 1))
			{
				return Answer(DESFireStatusCode.LengthError);
			}
			switch (command[0])
			{
				case 0x5A:
					// Select application
					if (!m_applications.ContainsKey(Read24(command, 1)))
					{
						return Answer(DESFireStatusCode.ApplicationNotFound);
					}
					m_selected = Read24(command, 1);
					return Answer(DESFireStatusCode.OperationOK);

				case 0xCA:
					// Create application
					if (m_applications.ContainsKey(Read24(command, 1)))
					{
						return Answer(DESFireStatusCode.DuplicateError);
					}
					m_applications[Read24(command, 1)] = new Application { KeySettings = command[4], KeyVersions = new byte[command[5]] };
					return Answer(DESFireStatusCode.OperationOK);

				case 0xDA:
					// Delete application
					if (!m_applications.Remove(Read24(command, 1)))
					{
						return Answer(DESFireStatusCode.ApplicationNotFound);
					}
					if (!m_applications.ContainsKey(m_selected))
					{
						m_selected = 0;
					}
					return Answer(DESFireStatusCode.OperationOK);

				case 0x6A:
					// Application IDs, three bytes each, least significant first
					return SendFrames(m_applications.Keys.Where(id => id != 0).OrderBy(id => id).SelectMany(id => BitConverter.GetBytes(id).Take(3)).ToArray(), IDFrameSize);

				case 0xCD:
				case 0xCC:
					// Create standard data file, create value file
					if (application.Files.ContainsKey(command[1]))
					{
						return Answer(DESFireStatusCode.DuplicateError);
					}
					if (command[0] == 0xCD)
					{
						file = new CardFile { Data = new byte[Read24(command, 5)] };
					}
					else
					{
						file = new CardFile { Value = BitConverter.ToInt32(command, 13) };
					}
					application.Files[command[1]] = file;
					return Answer(DESFireStatusCode.OperationOK);

				case 0xDF:
					// Delete file
					return Answer(application.Files.Remove(command[1]) ? DESFireStatusCode.OperationOK : DESFireStatusCode.FileNotFound);

				case 0x3D:
				case 0xBD:
				{
					// Write data, read data: file, offset, length
					int offset = Read24(command, 2);
					int length = Read24(command, 5);

					if (!application.Files.TryGetValue(command[1], out file) || file.Data == null)
					{
						return Answer(DESFireStatusCode.FileNotFound);
					}
					if (command[0] == 0xBD && length == 0)
					{
						length = Math.Max(file.Data.Length - offset, 0);
					}
					if (offset + length > file.Data.Length)
					{
						return Answer(DESFireStatusCode.BoundaryError);
					}
					if (command[0] == 0x3D)
					{
						return WriteFrames(file.Data, offset, length, command, 8);
					}
					return SendFrames(file.Data.Skip(offset).Take(length).ToArray(), DataFrameSize);
				}

				case 0x6C:
					// Get value, least significant byte first
					if (!application.Files.TryGetValue(command[1], out file) || file.Data != null)
					{
						return Answer(DESFireStatusCode.FileNotFound);
					}
					return Answer(DESFireStatusCode.OperationOK, BitConverter.GetBytes(file.Value));

				case 0x45:
					// Get key settings
					return Answer(DESFireStatusCode.OperationOK, application.KeySettings, (byte)application.KeyVersions.Length);

				case 0x54:
					// Change key settings
					application.KeySettings = command[1];
					return Answer(DESFireStatusCode.OperationOK);

				case 0x0A:
				case 0xC4:
				case 0x64:
					// Authenticate, change key, get key version
					if (command[1] >= application.KeyVersions.Length)
					{
						return Answer(DESFireStatusCode.NoSuchKey);
					}
					if (command[0] == 0x0A)
					{
						byte[] rndB = RandomNumberGenerator.GetBytes(8);

						m_continuation = frame => Authenticate(rndB, frame);
						return Answer(DESFireStatusCode.AdditionalFrame, Encipher(rndB, 0));
					}
					if (command[0] == 0xC4)
					{
						application.KeyVersions[command[1]]++;
						return Answer(DESFireStatusCode.OperationOK);
					}
					return Answer(DESFireStatusCode.OperationOK, application.KeyVersions[command[1]]);

				case 0xFC:
					// Format: every application but the master application goes
					foreach (int id in m_applications.Keys.Where(id => id != 0).ToList())
					{
						m_applications.Remove(id);
					}
					m_selected = 0;
					return Answer(DESFireStatusCode.OperationOK);

				case 0x60:
					// Get version: hardware, software, then UID and production
					m_continuation = software =>
					{
						m_continuation = production => Answer(DESFireStatusCode.OperationOK, m_uid.Concat(s_production).ToArray());
						return Answer(DESFireStatusCode.AdditionalFrame, s_softwareVersion);
					};
					return Answer(DESFireStatusCode.AdditionalFrame, s_hardwareVersion);

				default:
					return Answer(DESFireStatusCode.IllegalCommandCode);
			}
		}
	}
}
