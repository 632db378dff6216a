/*
 * Writes and reads CarPaintData, Player and PlayerInfo field by field with NetworkWriter and
 * NetworkReader. Each reader consumes fields in exactly the order its writer emits them, so
 * changing one side alone shifts every later field.
 */
using System.Runtime.InteropServices;
using UnityEngine.Networking;


namespace Unity
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class GeneratedNetworkCode
	{

		/// <summary>
		/// Six colours in a fixed order; _ReadCarPaintData_None reads them back in the same order.
		/// </summary>
		public static void _WriteCarPaintData_None(NetworkWriter writer, CarPaintData value)
		{
			writer.Write(value.Chasis);
			writer.Write(value.Cristal);
			writer.Write(value.Parachoques);
			writer.Write(value.Capo);
			writer.Write(value.TuboDeEscape);
			writer.Write(value.Ruedas);
		}
		public static void _WritePlayer_None(NetworkWriter writer, Player value)
		{
			// The class goes as a full 32-bit int, while the model numbers use packed encoding,
			// which spends fewer bytes on small values; a model of -1 travels as 4294967295 and
			// casts back to -1.
			writer.Write((int)value.PlayerClass);
			writer.WritePackedUInt32((uint)value.CarModel);
			writer.WritePackedUInt32((uint)value.PlayerModel);
			_WriteCarPaintData_None(writer, value.paintData);
			writer.Write(value.damageData);
		}
		public static CarPaintData _ReadCarPaintData_None(NetworkReader reader)
		{
			return new CarPaintData
			{
				Chasis = reader.ReadColor(),
				Cristal = reader.ReadColor(),
				Parachoques = reader.ReadColor(),
				Capo = reader.ReadColor(),
				TuboDeEscape = reader.ReadColor(),
				Ruedas = reader.ReadColor()
			};
		}

		public static Player _ReadPlayer_None(NetworkReader reader)
		{
			return new Player
			{
				PlayerClass = (Player.PLAYER_CLASS)reader.ReadInt32(),
				CarModel = (int)reader.ReadPackedUInt32(),
				PlayerModel = (int)reader.ReadPackedUInt32(),
				paintData = _ReadCarPaintData_None(reader),
				damageData = reader.ReadString()
			};
		}
		public static PlayerInfo _ReadPlayerInfo_None(NetworkReader reader)
		{
			return new PlayerInfo
			{
				PlayerID = (int)reader.ReadPackedUInt32(),
				CarID = (int)reader.ReadPackedUInt32(),
				paintData = _ReadCarPaintData_None(reader),
				damageData = reader.ReadString()
			};
		}
		/// <summary>
		/// PlayerInfo carries no class field: two packed ids, then the paint colours, then the
		/// damage string.
		/// </summary>
		public static void _WritePlayerInfo_None(NetworkWriter writer, PlayerInfo value)
		{
			writer.WritePackedUInt32((uint)value.PlayerID);
			writer.WritePackedUInt32((uint)value.CarID);
			_WriteCarPaintData_None(writer, value.paintData);
			writer.Write(value.damageData);
		}
	}
}
