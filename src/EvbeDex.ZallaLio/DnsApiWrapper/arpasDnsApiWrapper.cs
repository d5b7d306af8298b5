using System;


namespace EvbeDex.ZallaLio.DnsApiWrapper
{
	#region Structs
	public struct DNSTypes
	{
		public const ushort DNS_TYPE_A     = 0x0001; // IP4 address
		public const ushort DNS_TYPE_NS    = 0x0002; // Name server 
		public const ushort DNS_TYPE_MD    = 0x0003; // Mail destination
		public const ushort DNS_TYPE_MF    = 0x0004; // Mail forwarder
		public const ushort DNS_TYPE_CNAME = 0x0005; // Canonical name
		public const ushort DNS_TYPE_SOA   = 0x0006; // Start of authority
		public const ushort DNS_TYPE_MB    = 0x0007; // Mailbox
		public const ushort DNS_TYPE_MG    = 0x0008; // Mail group
		public const ushort DNS_TYPE_MR    = 0x0009; // Mail rename
		public const ushort DNS_TYPE_NULL  = 0x000A; // NULL record
		public const ushort DNS_TYPE_WKS   = 0x000B; // Well known service
		public const ushort DNS_TYPE_PTR   = 0x000C; // Pointer
		public const ushort DNS_TYPE_HINFO = 0x000D; // Host information
		public const ushort DNS_TYPE_MINFO = 0x000E; // Mailbox information
		public const ushort DNS_TYPE_MX    = 0x000F; // Mail exchange server
		public const ushort DNS_TYPE_TEXT  = 0x0010; // Text record
		public const ushort DNS_TYPE_RP    = 0x0011; // Responsible person
		public const ushort DNS_TYPE_AFSDB = 0x0012; // AFS data base record
		public const ushort DNS_TYPE_X25   = 0x0013; // X.25 database record
		public const ushort DNS_TYPE_ISDN  = 0x0014; // ISDN record
		public const ushort DNS_TYPE_RT    = 0x0015; // Route through record
		public const ushort DNS_TYPE_NSAP  = 0x0016; // NSAP address record
		public const ushort DNS_TYPE_NSAPPTR= 0x0017;
		public const ushort DNS_TYPE_SIG   = 0x0018; // Signature
		public const ushort DNS_TYPE_KEY   = 0x0019; // Key
		public const ushort DNS_TYPE_PX    = 0x001A; // Pointer that denotes the start of X.25 info
		public const ushort DNS_TYPE_GPOS  = 0x001B;
		public const ushort DNS_TYPE_AAAA  = 0x001C; // IP6 address
		public const ushort DNS_TYPE_LOC   = 0x001D; // Location
		public const ushort DNS_TYPE_NXT   = 0x001E;
		public const ushort DNS_TYPE_SRV   = 0x0021; // Service location
		public const ushort DNS_TYPE_ATMA  = 0x0022;
		public const ushort DNS_TYPE_TKEY  = 0x00F9;
		public const ushort DNS_TYPE_TSIG  = 0x00FA;
		public const ushort DNS_TYPE_IXFR  = 0x00FB;
		public const ushort DNS_TYPE_AXFR  = 0x00FC; // Zone transfers usually
		public const ushort DNS_TYPE_MAILB = 0x00FD; // Return emailboxes and the like
		public const ushort DNS_TYPE_MAILA = 0x00FE; // Return pointers to hosts that can do w/e mail protocol it is in
		public const ushort DNS_TYPE_ALL   = 0x00FF;
		public const ushort DNS_TYPE_ANY   = 0x00FF;
		public const ushort DNS_TYPE_WINS  = 0xFF01;
		public const ushort DNS_TYPE_WINSR = 0xFF02;
		public const ushort DNS_TYPE_NBSTAT= 0xFF02;

		public const uint DNS_QUERY_STANDARD                   = 0x00000000;
		public const uint DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE  = 0x00000001;
		public const uint DNS_QUERY_USE_TCP_ONLY               = 0x00000002;                	
		public const uint DNS_QUERY_NO_RECURSION               = 0x00000004;                
		public const uint DNS_QUERY_BYPASS_CACHE               = 0x00000008;            
		public const uint DNS_QUERY_CACHE_ONLY                 = 0x00000010;        
		public const uint DNS_QUERY_SOCKET_KEEPALIVE           = 0x00000100;            
		public const uint DNS_QUERY_TREAT_AS_FQDN              = 0x00001000;             
		public const uint DNS_QUERY_ALLOW_EMPTY_AUTH_RESP      = 0x00010000;        
		public const uint DNS_QUERY_DONT_RESET_TTL_VALUES      = 0x00100000;        
		public const uint DNS_QUERY_RESERVED                   = 0xff000000;      
	}

	public struct  DNS_AAAA_DATA
	{ 
		public DNS_IP6_ADDRESS Ip6Address;
	}

	public struct DNS_ATMA_DATA
	{ 
		public byte AddressType;
		// AddressType 
		//		0		AESA address.
		//		1		E164 address. 
		public string Address;
	}

	public struct DNS_A_DATA
	{ 
		public uint IpAddress;
	}
	
	public struct DNS_IP6_ADDRESS
	{
		// DNS format IP6 address - 8 shorts
		public ushort IP6Word1;
		public ushort IP6Word2;
		public ushort IP6Word3;
		public ushort IP6Word4;
		public ushort IP6Word5;
		public ushort IP6Word6;
		public ushort IP6Word7;
		public ushort IP6Word8;
	}

	public struct DNS_KEY_DATA
	{ 			
		public ushort wFlags;		// Record flags
		public byte chProtocol;	// Running protocol
		public byte chAlgorithm; // running algorithum
		public byte Key;			// Key
	} 

	public struct DNS_LOC_DATA
	{ 
		public ushort wVersion;
		public ushort wSize;
		public ushort wHorPrec;
		public uint dwLatitude;
		public uint dwLongitude;
		public uint dwAltitude;
	} 

	public struct DNS_MINFO_DATA
	{ 
		// Mailbox mail errors
		public string pNameMailbox;
		public string pNameErrorsMailbox;
	}

	public struct DNS_MX_DATA
	{ 			
		public string pNameExchange; //Mail Exchange's name
		public ushort wPreference; //Preference rating on this record
		public ushort wPad;        //Dont care byte - do not touch
	}

	public struct DNS_NULL_DATA
	{ 
		// Null data
		public uint dwByteCount;
		public string pData;
	}

	public struct DNS_NXT_DATA
	{ 
		public string pNameNext;
		public byte bTypeBitMap;
	}

	public struct DNS_PTR_DATA
	{ 
		public string pNameHost;
	}
	
	public struct DNS_SIG_DATA
	{ 
		public string pNameSigner; //Domain name of signers 
		public ushort wTypeCovered; //the type of records this signature is good for 
		public byte chAlgorithm; //the signing algorithum 
		public byte chLabelCount; //Number of labels in last signature 
		public uint dwOriginalTtl; //the TTL that this signature should be set for 
		public uint dwExpiration; //TTL for the signature 
		public uint dwTimeSigned; //The time the domain signed this signature 
		public ushort wKeyTag; //The hash of the pubkey sent in the KEY record packet 
		public ushort Pad;
		public byte Signature; //only one byte (for now) contains the binary signature blob 
	}

	public struct DNS_SOA_DATA
	{
		// (Legacy) Use this item for start of auhority queries
		public string pNamePrimaryServer;
		public string pNameAdministrator;
		public uint dwSerialNo;
		public uint dwRefresh;
		public uint dwRetry;
		public uint dwExpire;
		public uint dwDefaultTtl;
	}

	public struct DNS_SRV_DATA
	{
		public string pNameNext;
		public ushort wPriority;
		public ushort wWeight;
		public ushort wPort;
		public ushort Pad;
	}

	public struct DNS_TKEY_DATA
	{
		public string  pNameAlgorithm;
		public IntPtr pAlgorithmPacket;		
		public IntPtr pKey;						
		public IntPtr pOtherData;				
		public uint dwCreateTime;			
		public uint ExpireTime;				
		public ushort wMode;						
		public ushort wError;						
		public ushort wKeyLength;					
		public ushort wOtherLength;				
		public char   cAlgNameLength;		
		public bool bPacketPointers;
	}

	public struct DNS_TSIG_DATA
	{
		public string  pNameAlgorithm;	
		public IntPtr pAlgorithmPacket;	
		public IntPtr pKey;						
		public IntPtr pOtherData;				
		public UInt64 i64CreateTime;		
		public ushort wFudgeTime;	 		
		public ushort wOriginalXid;				
		public ushort wError;						
		public ushort wKeyLength;					
		public ushort wOtherLength;				
		public char   cAlgNameLength;		
		public bool bPacketPointers;
	}

	public struct DNS_TXT_DATA
	{
		public uint dwStringCount;
		public string pStringArray;
	}

	public struct DNS_WINSR_DATA
	{ 
		public uint dwMappingFlag;
		public uint dwLookupTimeout;
		public uint dwCacheTimeout;
		public string pNameResultDomain;
	}
	
	public struct DNS_WINS_DATA
	{ 
		public uint dwMappingFlag;
		public uint dwLookupTimeout;
		public uint dwCacheTimeout;
		public uint cWinsServerCount;
		public uint WinsServers;
	}

	public struct DNS_WKS_DATA
	{ 
		public uint IpAddress;
		public char  chProtocol;
		public byte BitMask;
	}

	public struct DNS_WRAPPER
	{
		public ushort dnsType;
		public object dnsData;
	}
	#endregion
}
