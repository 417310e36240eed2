using System.DirectoryServices;
using System.Web.Security;
using Sitecore.Diagnostics;
using Sitecore.Security.Accounts;
using System;

namespace LightLDAP
{
  /// <summary>
  /// Enumeration for the ActiveDirectory attribute data types.
  /// </summary>
  /// <remarks>
  /// Quoted from http://msdn2.microsoft.com/en-us/library/aa772300.aspx
  /// </remarks>
  public enum ADAttributeType
  {
    /// <summary>
    /// The attribute is of type AccessPointDN. The DN is in this format: L=first exchange site,O=a1208xr2. 
    /// </summary>
    AccessPoint, 
    /// <summary>
    /// The attribute is of type Address. Contains a 0x00 if the address is OSI (X500 NSAP), otherwise a 0x01 followed by an IP address in the case of 4 byte IPv4 (or an optional port number if 6-byte) or 0x02 followed by the IPv6 address if there is one and optionally followed by three bytes containing scope, port and flow information in the case of 18 byte IPv6. 
    /// </summary>
    Address, 
    /// <summary>
    /// The attribute type is "Boolean".
    /// </summary>
    Boolean, 
    /// <summary>
    /// The attribute is of type CaseIgnoreString. 
    /// </summary>
    CaseInsensitiveString, 
    /// <summary>
    /// The attribute is of type CaseExactString. 
    /// </summary>
    CaseSensitiveString, 
    /// <summary>
    /// The attribute is of type DistinguishedName. The DN is in this format: CN=testname1,CN=Users,DC=Conferencing,DC=Exchange,DC=Microsoft,DC=com. 
    /// </summary>
    DistinguishedName, 
    /// <summary>
    /// The attribute is of type DNWithString. The syntax is "S:<length>:<prefix>:<string>:<DN>", for example S:20:0x0000000E:busser:CN=root,CN=Users,DC=Conferencing,DC=Exchange,DC=Microsoft,DC=com, which has a 20-character string "0x0000000E:busser" followed by the DN. 
    /// </summary>
    DistinguishedNameWithString, 
    /// <summary>
    /// The attribute type is "DNBinary".
    /// </summary>
    DNBinary, 
    /// <summary>
    /// The attribute is of type Enumeration. 
    /// </summary>
    Enumeration, 
    /// <summary>
    /// The attribute is of type GeneralizedTime. In text format used by ADSI it looks like this: 18951231115959.0Z, YYYYMMDDhhmmSS.mZ. 
    /// </summary>
    GeneralizedTime, 
    /// <summary>
    /// The attribute is of type DirectoryString, referring to the X.400 PrintableString, a subset of 7 bit ASCII, containing Latin upper and lowercase letters, digits, some punctuation, and space. 
    /// </summary>
    IA5String, 
    /// <summary>
    /// The attribute is of type Integer. 
    /// </summary>
    Integer, 
    /// <summary>
    /// The attribute is of type LargeInteger. 
    /// </summary>
    LargeInteger, 
    /// <summary>
    /// The attribute type is "NTSecurityDescriptor".
    /// </summary>
    NTSecurityDescriptor, 
    /// <summary>
    /// The attribute is of type NumericString. This is a 7-bit (ASCII) string that can contain digits, from 0 (30H) to 9 (39H), and space characters. 
    /// </summary>
    NumericalString, 
    /// <summary>
    /// The attribute is of type OID. 
    /// </summary>
    ObjectIdentifier, 
    /// <summary>
    /// The attribute is of type OctetString. 
    /// </summary>
    OctetString, 
    /// <summary>
    /// The attribute is of type ORName. 
    /// </summary>
    ORName, 
    /// <summary>
    /// The attribute is of type PrintableString. See ITU-T Recommendation X.520. This is a subset of ACSII and includes characters A through Z (uppercase and lowercase), 0 through 9, and some punctuations and symbols, including the space, single quotation ('), left parenthesis ((), right parenthesis ()), plus sign (+), comma (,), hyphen (-), period (.), colon (:), equal sign (=), and question mark (?). 
    /// </summary>
    PrintCaseString, 
    /// <summary>
    /// The attribute is of type DNWithBinary. The format is: B:<length of blob in hex>:<blob in hex>:<DN>. 
    /// </summary>
    ReplicaLink, 
    /// <summary>
    /// The attribute is of type OctetString containing an SID in the format S-R-I-S, where S indicates an SID, R indicates the revision (1), I indicates the authority (for example, NT, World), and S-1-2-3-..., denotes the subauthority. For example, an SID might have the format S-1-5-21-397955417-626881126-188441444-3053964. A sample user SID is, S-1-5-21-397955417-626881126-188441444-3053964-512, and a sample group SID is, S-1-5-21-397955417-626881126-188441444-3053964-520. 
    /// </summary>
    SID, 
    /// <summary>
    /// The attribute is of type DirectoryString, referring to the T.61.8 character set T.61, x.208, pp 173-226. T.61 is a superset of Teletex. 
    /// </summary>
    UnicodeString, 
    /// <summary>
    /// The attribute type is "UTCTime".
    /// </summary>
    UTCCodedTime
  }
}
