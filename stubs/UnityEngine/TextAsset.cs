// Stand-in of the Unity engine for headless runs: UnityEngine.TextAsset, a text or binary file
// loaded by Resources.Load.
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		public TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
