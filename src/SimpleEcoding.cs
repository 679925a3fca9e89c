using System;
using System.Text;
/// <summary>
/// Содержит метод, который умеет редачить любой массив байтов.
/// С помошью него можно кодировать и декодировать массив байтов, зная ключ.
/// Им же можно и зашифровать.
/// </summary>
public class SimpleEcoding 
{
	/// <summary>
	/// Случайный массив байтов, можно усилять, шифрогать и тд его.
	/// </summary>
	public static byte[] Key = Guid.NewGuid().ToByteArray();
	/// <summary>
	/// Это наш метод который умеет кодировать.
	/// Просто меняет значения байтов по маске Key.
	/// Если заходит кодированный массив - декодирует, если нормальный - кодирует.
	/// Работает аочень быстро, как 2х2 = 4;
	/// </summary>
	/// <returns>The encode.</returns>
	/// <param name="bytes">Bytes.</param>
	/// <param name="key">Key.</param>
	static byte[] Encode(byte[] bytes, byte[] key)
	{
		int k = 0;
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = (byte)(bytes[i] ^ key[k]);
			k++;
			if (k == key.Length) k = 0;
		}
		
		return bytes;
	}
	/// <summary>
	/// Кодирует строку.
	/// </summary>
	/// <returns>The encode.</returns>
	/// <param name="value">Value.</param>
	public static string	Encode(string value)
	{
		return Convert.ToBase64String( Encode( Encoding.UTF8.GetBytes (value), Key ) );
	}
	/// <summary>
	/// Декодирует строку.
	/// </summary>
	/// <returns>The decode.</returns>
	/// <param name="value">Value.</param>
	public static string	Decode(string value)
	{
		return Encoding.UTF8.GetString( Encode( Convert.FromBase64String (value), Key ) );
	}
	/// <summary>
	/// Кодирует строку любым массивом байтов.
	/// </summary>
	/// <returns>The encode.</returns>
	/// <param name="value">Value.</param>
	/// <param name="key">Key.</param>
	public static string	Encrypt(string value, string key)
	{
		return Convert.ToBase64String( Encode( Encoding.UTF8.GetBytes (value), Encoding.UTF8.GetBytes (key) ) );
	}
	/// <summary>
	/// Декодирует строку, закодированную любым массивом байтов.
	/// </summary>
	/// <returns>The decode.</returns>
	/// <param name="value">Value.</param>
	/// <param name="key">Key.</param>
	public static string	Decrypt(string value, string key)
	{
		return Encoding.UTF8.GetString( Encode( Convert.FromBase64String (value), Encoding.UTF8.GetBytes (key) ) );
	}
}
