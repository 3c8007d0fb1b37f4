/*
 * Computes the Adler-32 checksum: s1 is the running byte sum and s2 the sum of the s1 values, both
 * kept modulo 65521 and packed with s2 in the high 16 bits and s1 in the low. Passing a previous
 * result as adler continues a checksum across buffers; a null buffer returns 1, the starting
 * value.
 */
namespace IxmeVio.Net.ZLib
{
    /// <summary>
    /// Compute Adler-32 checksum for a byte buffer.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
sealed class Adler32
	{
		private const int BASE = 65521;
		private const int NMAX = 5552;
		internal long adler32(long adler, byte[] buf, int index, int len)
		{
			if(buf==null){
				return 1L;
			}

			long s1 = adler&0xffff;
			long s2 = (adler>>16)&0xffff;
			int k;

			while(len > 0) {
				// Bytes are summed in blocks of at most NMAX, with the modulo applied after each
				// block instead of after every byte.
				k=len<NMAX?len:NMAX;
				len-=k;
				while(k>=16){
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					s1+=(buf[index++]&0xff); s2+=s1;
					k-=16;
				}
				if(k!=0){
					do{
						s1+=(buf[index++]&0xff); s2+=s1;
					}
					while(--k!=0);
				}
				s1%=BASE;
				s2%=BASE;
			}
			return (s2<<16)|s1;
		}
	}
}
