/*
 * Holds a single process-wide set of root certificates as base64 DER strings, plus a map from JWTs
 * that failed validation to a detail string; CryptoUtils stores the leaf subject there. The
 * constructor is private, so Singleton is the only instance. Both are plain collections with no
 * locking.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.Jarvis.SysUtils
{
	public class HpDeviceRootCertRegister
	{
		public static HpDeviceRootCertRegister Singleton { get; } = new HpDeviceRootCertRegister();
		
		private readonly List<string> _certList;
		private readonly Dictionary<string, string> _failedValidateJwtList;

		public bool IsEmpty => _certList.Count == 0;

		private HpDeviceRootCertRegister()
		{
			_certList = new List<string>();
			_failedValidateJwtList = new Dictionary<string, string>();
		}

		public void AddCerts(IEnumerable<string> list)
		{
			// Duplicates are kept, and a null list throws ArgumentNullException.
			_certList.AddRange(list);
		}

		/// <summary>
		/// Yields lazily from the live list, so changing the list during enumeration throws
		/// InvalidOperationException.
		/// </summary>
		public IEnumerable<string> GetCertificates()
		{
			foreach (var cert in _certList)
			{
				yield return cert;
			}
		}

		public void ClearCerts() 
		{
			_certList.Clear();
		}

		public void AddFailedValidateJwt(string jwt, string detail)
		{
			// Null or empty tokens are ignored, and the first detail stored for a token is kept.
			if (!string.IsNullOrEmpty(jwt) && !_failedValidateJwtList.ContainsKey(jwt))
			{
				_failedValidateJwtList.Add(jwt, detail);
			}
		}

		public void ClearFailedValidateJwtList()
		{
			_failedValidateJwtList.Clear();
		}

		/// <summary>
		/// setData receives the stored detail only when the token is found.
		/// </summary>
		public bool IsFailedValidateJwt(string jwt, Action<string> setData = null)
		{
			if (!string.IsNullOrEmpty(jwt) && _failedValidateJwtList.ContainsKey(jwt))
			{
				setData?.Invoke(_failedValidateJwtList[jwt]);
				return true;
			}
			return false;
		}
	}
}
