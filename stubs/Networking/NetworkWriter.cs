// Stand-in for UNet's NetworkWriter and NetworkReader (UnityEngine.Networking; not Unity's code): real bytes, little
// endian; strings as a ushort byte count and UTF-8; game objects as their netId; packed integers in 1 to 9 bytes
// (up to 240: one byte, up to 2287: two, up to 67823: three, then a length byte and the value's bytes).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter w;

		public NetworkWriter() { w = new BinaryWriter(stream); }
		public byte[] ToArray() => stream.ToArray();

		// Each integer type has its overload, so that none binds to Write(float).
		public void Write(bool value) => w.Write(value);
		public void Write(byte value) => w.Write(value);
		public void Write(short value) => w.Write(value);
		public void Write(ushort value) => w.Write(value);
		public void Write(int value) => w.Write(value);
		public void Write(uint value) => w.Write(value);
		public void Write(float value) => w.Write(value);
		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			if (bytes.Length > 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + bytes.Length);
			Write((ushort)bytes.Length);
			w.Write(bytes);
		}
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
		// A null object, or one without a NetworkIdentity, goes as netId 0 and arrives as null.
		public void Write(GameObject value) => Write(value == null ? default : value.GetComponent<NetworkIdentity>()?.netId ?? default);

		public void WritePackedUInt32(uint value) => WritePackedUInt64(value);
		public void WritePackedUInt64(ulong value)
		{
			if (value <= 240) { Write((byte)value); return; }
			if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); return; }
			if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); return; }
			int n = 3;
			while (n < 8 && value >> (8 * n) != 0) n++;
			Write((byte)(247 + n));
			for (int i = 0; i < n; i++) Write((byte)(value >> (8 * i)));
		}
	}

	public class NetworkReader
	{
		readonly BinaryReader r;

		public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }

		public bool ReadBoolean() => r.ReadBoolean();
		public byte ReadByte() => r.ReadByte();
		public short ReadInt16() => r.ReadInt16();
		public ushort ReadUInt16() => r.ReadUInt16();
		public int ReadInt32() => r.ReadInt32();
		public uint ReadUInt32() => r.ReadUInt32();
		public float ReadSingle() => r.ReadSingle();
		public string ReadString() => Encoding.UTF8.GetString(ReadBytes(ReadUInt16()));
		byte[] ReadBytes(int count)
		{
			byte[] bytes = r.ReadBytes(count);
			if (bytes.Length < count) throw new EndOfStreamException("ReadBytes out of range: " + count);
			return bytes;
		}
		public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
		public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
		public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
		// The netId is looked up among this process's objects: the server's, or a client's copies.
		public GameObject ReadGameObject()
		{
			var netId = ReadNetworkId();
			var table = NetworkServer.active ? NetworkServer.objects : ClientScene.objects;
			return netId.Value != 0 && table.TryGetValue(netId, out var id) && id ? id.gameObject : null;
		}

		public uint ReadPackedUInt32() => (uint)ReadPackedUInt64();
		public ulong ReadPackedUInt64()
		{
			byte a0 = ReadByte();
			if (a0 <= 240) return a0;
			if (a0 <= 248) return 240 + 256UL * (ulong)(a0 - 241) + ReadByte();
			if (a0 == 249) return 2288 + 256UL * ReadByte() + ReadByte();
			ulong value = 0;
			for (int i = 0; i < a0 - 247; i++) value |= (ulong)ReadByte() << (8 * i);
			return value;
		}
	}
}
