namespace Alravia.Data
{
	using System;
	using System.IO;
	using System.Text;
	using System.Runtime.Serialization.Formatters.Binary;
	
	/// <summary> 
	/// Contiene miembros de soporte para conversiones de bytes, desplazamientos
	/// sin signo, serializacion y separacion de strings en tokens.
	/// </summary>
	internal class AlraviaSupportClass
	{
		public static Random Random = new System.Random();

		/// <summary>
		/// Obtiene un valor System.String que representa los caracteres desde
		/// el offset especificado hasta la posicion final dada de un array de bytes que 
		/// representan caracteres ANSI.
		/// </summary>
		/// <param name="b">El arreglo de bytes a convertir</param>
		/// <param name="offset">La posicion de inicio de la conversion sobre el arreglo de bytes</param>
		/// <param name="filler">No se utiliza</param>
		/// <param name="len">La posicion final (exclusiva) de la conversion</param>
		/// <returns>Un string con la representacion ANSI</returns>
		public static string ConvertToString(sbyte[] b, int offset, int filler, int len) 
		{
			int i;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			for (i = offset; i < len; i++)
			{
				buffer.Append((char)b[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Obtiene un valor System.String que representa los caracteres desde
		/// el offset especificado hasta la posicion final dada de un array de bytes que 
		/// representan caracteres ANSI.
		/// </summary>
		/// <param name="b">El arreglo de bytes a convertir</param>
		/// <param name="offset">La posicion de inicio de la conversion sobre el arreglo de bytes</param>
		/// <param name="len">La posicion final (exclusiva) de la conversion</param>
		/// <returns>Un string con la representacion ANSI</returns>
		public static string ConvertToString(sbyte[] b, int offset, int len) 
		{
			int i;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			for (i = offset; i < len; i++)
			{
				buffer.Append((char)b[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Obtiene un valor System.String que representa los caracteres desde
		/// el offset especificado hasta la posicion final dada de un array de bytes que 
		/// representan caracteres ANSI.
		/// </summary>
		/// <param name="b">El arreglo de bytes a convertir</param>
		/// <param name="offset">La posicion de inicio de la conversion sobre el arreglo de bytes</param>
		/// <param name="filler">No se utiliza</param>
		/// <param name="len">La posicion final (exclusiva) de la conversion</param>
		/// <returns>Un string con la representacion ANSI</returns>
		public static string ConvertToString(byte[] b, int offset, int filler, int len) 
		{
			int i;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			for (i = offset; i < len; i++)
			{
				buffer.Append((char)b[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Obtiene un valor System.String que representa los caracteres desde
		/// el offset especificado hasta la posicion final dada de un array de bytes que 
		/// representan caracteres ANSI.
		/// </summary>
		/// <param name="b">El arreglo de bytes a convertir</param>
		/// <param name="offset">La posicion de inicio de la conversion sobre el arreglo de bytes</param>
		/// <param name="len">La posicion final (exclusiva) de la conversion</param>
		/// <returns>Un string con la representacion ANSI</returns>
		public static string ConvertToString(byte[] b, int offset, int len) 
		{
			int i;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			for (i = offset; i < len; i++)
			{
				buffer.Append((char)b[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Extrae un string de un array de bytes que representan caracteres ANSI.
		/// </summary>
		/// <param name="b">El arreglo de bytes a convertir</param>
		/// <param name="offset">La posicion de inicio de la conversion sobre el arreglo de bytes</param>
		/// <param name="len">El numero de bytes a convertir</param>
		/// <returns>Un string con la representacion ANSI</returns>
		public static string extractString(byte[] b, int offset, int len) 
		{
			int i;
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();

			for (i = offset; i < offset + len; i++)
			{
				buffer.Append((char)b[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Operador de desplazamientos a derecha sin signo (Int32)
		/// </summary>
		public static int URShift(int number, int bits) 
		{
			if (number >= 0)
				return number >> bits;
			else
				return (number >> bits) + (2 << ~bits);
		}

		/// <summary>
		/// Operador de desplazamientos a derecha sin signo (Int32), con casteo automatico de Int64 a Int32
		/// </summary>
		public static int URShift(int number, long bits) 
		{
			return URShift(number, (int)bits);
		}

		/// <summary>
		/// Operador de desplazamientos a derecha sin signo (Int64)
		/// </summary>
		public static long URShift(long number, int bits) 
		{
			if (number >= 0)
				return number >> bits;
			else
				return (number >> bits) + (2L << ~bits);
		}

		/// <summary>
		/// Operador de desplazamientos a derecha sin signo (Int64)
		/// </summary>
		public static long URShift(long number, long bits) 
		{
			return URShift(number, (int)bits);
		}

		/// <summary>
		/// Convierte un array de bytes con signo a un array de bytes sin signo
		/// </summary>
		/// <param name="sbyteArray">El arreglo de bytes con signo</param>
		/// <returns>El arreglo convertido</returns>
		public static byte[] ToByteArray(sbyte[] sbyteArray) 
		{
			byte[] byteArray = new byte[sbyteArray.Length];
			for(int index=0; index < sbyteArray.Length; index++)
				byteArray[index] = (byte) sbyteArray[index];

			return byteArray;
		}

		/// <summary>
		/// Convierte un array de caracteres a un array de bytes
		/// </summary>
		/// <param name="cArray">El arreglo de caracteres</param>
		/// <returns>El arreglo de bytes</returns>
		public static byte[] ToByteArray(char[] cArray) 
		{
			byte[] byteArray = new byte[cArray.Length];
			for(int index=0; index < cArray.Length; index++)
				byteArray[index]=(byte)cArray[index];

			return byteArray;
		}

		/// <summary>
		/// Convierte un string a un array de bytes
		/// </summary>
		/// <param name="s">El string a convertir</param>
		/// <returns>El arreglo de bytes</returns>
		public static byte[] ToByteArray(string s) 
		{
			char[] charArray = s.ToCharArray();
			byte[] byteArray = new byte[charArray.Length];

			for(int index=0; index < charArray.Length; index++)
				byteArray[index]=(byte)charArray[index];

			return byteArray;
		}

		/// <summary>
		/// Lee un objeto serializado con el Formatter binario de .NET.
		/// </summary>
		/// <param name="binaryReader">El BinaryReader con los datos serializados</param>
		/// <returns>Un objeto con el serializado</returns>
		public static System.Object Deserialize(BinaryReader binaryReader) 
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			return binaryFormatter.Deserialize(binaryReader.BaseStream);
		}

		/// <summary>
		/// Escribe un objeto en forma serializada al estilo .NET y utiliza el serializador de .NET para almacenar el objeto.
		/// </summary>
		/// <param name="binaryWriter">El BinaryWriter sobre el cual escribir el objeto</param>
		/// <param name="obj">El objeto a guardar</param>
		public static void Serialize(BinaryWriter binaryWriter, System.Object obj) 
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(binaryWriter.BaseStream, obj);
		}
		
		/// <summary>
		///	Separa un string en tokens segun los delimitadores dados.
		/// </summary>
		public class Tokenizer
		{
			private System.Collections.ArrayList elements;
			private string source;
			private int position = -1;
	    
			public Tokenizer(string source)
			{
				this.elements = new System.Collections.ArrayList();
				this.elements.AddRange(source.Split(new char[]  {' ', '\t', '\n', '\r'}));
				this.RemoveEmptyStrings();
				this.source = source;
			}

			public Tokenizer(string source, System.String delimiters)
			{
				this.elements = new System.Collections.ArrayList();
				this.elements.AddRange(source.Split(delimiters.ToCharArray()));
				this.RemoveEmptyStrings();
				this.source = source;
			}

			public int Count
			{
				get
				{
					return elements.Count - (position + 1);
				}
			}

			public bool HasMoreTokens()
			{
				if (position < elements.Count-1)
					return true;

				return false;
			}

			public System.String NextToken()
			{
				if (position + 1 < elements.Count)	{
					position ++;
					return (string) elements[position];
				}
				else {
					throw new System.Exception();
				}
			}

			public System.String NextToken(string delimiters)
			{
				elements = new System.Collections.ArrayList();
				elements.AddRange(source.Split(delimiters.ToCharArray()));
				this.RemoveEmptyStrings();
				return this.NextToken();
			}

			private void RemoveEmptyStrings()
			{
				for (int index=0; index < elements.Count; index++)
					if (((string) elements[index]) == "" )
					{
						elements.RemoveAt(index);
						index --;
					}
			}
		} 

	}
}
