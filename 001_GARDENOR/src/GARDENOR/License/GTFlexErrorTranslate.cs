/*
 * Lookup table from FLEXlm status codes to English messages, filled entirely in the constructor.
 * Keys run contiguously from -1 down to -208, each added once; Dictionary.Add throws
 * ArgumentException on a repeated key, so adding an existing code again makes construction fail.
 * Codes outside that range, including zero and all positive values, are absent, so the indexer
 * throws KeyNotFoundException for them and callers that need a fallback must use TryGetValue.
 * Every new instance rebuilds all 208 entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Util;
using F23.StringSimilarity;
using Shared.AppStatus;
using GARDENOR.Shared.DB;
using Shared.DB.Enums;
using Shared;
using Shared.DApp.Generic;
using Shared.License;
using GalaSoft.MvvmLight.Messaging;
using Shared.Util;
using Shared.Extensions;


namespace GARDENOR.License
{
    /// <summary>
    /// Inherits Dictionary directly, so callers use ordinary dictionary lookups and the entries can
    /// also be changed after construction.
    /// </summary>
    internal class GTFlexErrorTranslate : Dictionary<int,string>
    {
        public GTFlexErrorTranslate()
        {
            // Codes from -1 onward mostly concern reading the license file and reaching the
            // license server; messages are stored verbatim, so their wording and casing are
            // returned exactly as written.
            Add(-1, "Can't find license file");
            Add(-2, "License file corrupted");
            Add(-3, "Cannot connect to a license server");
            Add(-4, "Maximum number of users reached");
            Add(-5, "No such feature exists");
            Add(-6, "No TCP/IP service FLEXlm");
            Add(-7, "No socket to talk to server on");
            Add(-8, "Bad encryption code");
            Add(-9, "Hostid doesn't match license");
            Add(-10, "Software Expired");
            Add(-11, "Bad date in license file");
            Add(-12, "Bad return from server");
            Add(-13, "No servers specified in license file");
            Add(-14, "Bad SERVER hostname in license file");
            Add(-15, "Cannot connect to server");
            Add(-16, "Cannot read from server");
            Add(-17, "Cannot write to server");
            Add(-18, "Server does not support this feature");
            Add(-19, "Error in select system call");
            Add(-20, "Application server 'busy' (connecting)");
            Add(-21, "Config file doesn't support this version");
            Add(-22, "Feature checkin failed at daemon end");
            Add(-23, "Server busy/new server connecting");
            Add(-24, "Users already in queue for this feature");
            Add(-25, "Version not supported at server end");
            Add(-26, "Request for more licenses than supported");
            // -27 and -28 name Unix file paths in their text; they stay in the table like every
            // other entry, which keeps the key range free of gaps.
            Add(-27, "Cannot read /dev/kmem");
            Add(-28, "Cannot read /vmunix");
            Add(-29, "Cannot find ethernet device");
            Add(-30, "Cannot read license file");
            Add(-31, "Start date for feature not reached");
            Add(-32, "No such attr for lm_set_attr/ls_get_attr");
            Add(-33, "Bad encryption handshake with server");
            Add(-34, "Clock difference too large between client/server");
            Add(-35, "We are in the queue for this feature");
            Add(-36, "Feature database corrupted in daemon");
            Add(-37, "dup_select mismatch for this feature");
            Add(-38, "User/host on EXCLUDE list for feature");
            Add(-39, "User/host not in INCLUDE list for feature");
            Add(-40, "Cannot allocate dynamic memory");
            Add(-41, "Feature never checked out (lm_status())");
            Add(-42, "Invalid parameter");
            // -43 to -51 cover vendor key data, demo and platform restrictions, and initialization
            // of the library.
            Add(-43, "No FLEXlm key data");
            Add(-44, "Invalid FLEXlm key data");
            Add(-45, "FLEXlm function not available");
            Add(-46, "FLEXlm software is demonstration version");
            Add(-47, "Clock check not available in daemon");
            Add(-48, "FLEXlm platform not enabled");
            Add(-49, "Date too late for binary format");
            Add(-50, "FLEXlm key data has expired");
            Add(-51, "FLEXlm not initialized");
            // -52 to -66 cover server message handling, socket calls, checksums and vendor code
            // setup.
            Add(-52, "Server did not respond to message");
            Add(-53, "Request rejected by vendor-defined filter");
            Add(-54, "No FEATURESET line present in license file");
            Add(-55, "Incorrect FEATURESET line in license file");
            Add(-56, "Cannot compute FEATURESET line");
            Add(-57, "socket() call failed");
            Add(-58, "setsockopt() failed");
            Add(-59, "message checksum failure");
            Add(-60, "server message checksum failure");
            Add(-61, "Cannot read license file from server");
            Add(-62, "Network software (tcp/ip) not available");
            Add(-63, "Not a license administrator");
            Add(-64, "lmremove request too soon");
            Add(-65, "Bad VENDORCODE struct passed to lm_init()");
            Add(-66, "FLEXlm include file/library mismatch");
            // -67 to -78 cover borrowing, meters, time zone and vendor key formats.
            Add(-67, "No licenses to borrow");
            Add(-68, "License BORROW support not enabled");
            Add(-69, "FLOAT_OK can't run standalone on SERVER");
            Add(-70, "Meter already being updated for another counter");
            Add(-71, "Invalid TZ environment variable");
            Add(-72, "'Old-style' vendor keys (3-word)");
            Add(-73, "Local checkout filter requested request");
            Add(-74, "Attempt to read beyond the end of LF path");
            Add(-75, "VMS SYS$SETIMR call failed");
            Add(-76, "Internal FLEXlm error -- Please report");
            Add(-77, "Version number must be string of dec float");
            Add(-78, "FLEXadmin API functions not available");
            // -79 to -81 carry only their own number as text, so the message adds nothing beyond
            // the code itself.
            Add(-79, "FLEXlm internal error -79");
            Add(-80, "FLEXlm internal error -80");
            Add(-81, "FLEXlm internal error -81");
            Add(-82, "Invalid PACKAGE line in license file");
            Add(-83, "Server FLEXlm version older than client's");
            // -84 refers the reader to the server log; the table holds no further detail for it.
            Add(-84, "Incorrect number of USERS/HOSTS INCLUDED in options file -- see server log");
            Add(-85, "Server doesn't support this request");
            // -86 is marked as Java-only in its own text but is looked up like any other code.
            Add(-86, "This license object already in use (Java only)");
            Add(-87, "Checkout exceeds MAX specified in options file");
            Add(-88, "System clock has been set back");
            Add(-89, "This platform not authorized by license");
            Add(-90, "Future license file format or misspelling in license file");
            Add(-91, "ENCRYPTION_SEEDs are non-unique");
            Add(-92, "Server removed during reread, or server hostid mismatch with license");
            Add(-93, "This feature is available in a different license pool");
            Add(-94, "Attempt to generate license with incompatible attributes");
            Add(-95, "Network connect to THIS_HOST failed");
            Add(-96, "Server node is down or not responding");
            Add(-97, "The desired vendor daemon is down");
            Add(-98, "The FEATURE line can't be converted to decimal format");
            Add(-99, "The decimal format license is typed incorrectly");
            // -100 to -125 deal mostly with lingering, borrowed and dongle-bound licenses.
            Add(-100, "Cannot remove a lingering license");
            Add(-101, "All licenses are reserved for others");
            Add(-102, "A FLEXid borrow error occurred");
            // -103, like -178 and -179 further down, concerns Terminal Server remote clients.
            Add(-103, "Terminal Server remote client not allowed");
            Add(-104, "Cannot borrow that long");
            Add(-105, "Feature already returned to server");
            Add(-106, "License server out of network connections");
            Add(-107, "Can't borrow a PACKAGE component");
            Add(-108, "Licenses all borrowed or meter empty");
            Add(-109, "No Borrow Meter Found");
            Add(-110, "Dongle not attached, or can't read dongle");
            Add(-111, "lmgr.res, Windows Resource file, not linked");
            Add(-112, "Missing Dongle Driver");
            Add(-113, "2 FLEXlock checkouts attempted");
            Add(-114, "SIGN= attribute required, but missing from license");
            Add(-115, "Error in Public Key package");
            Add(-116, "TRL not supported for this platform");
            Add(-117, "BORROW failed");
            Add(-118, "BORROW period has expired");
            Add(-119, "lmdown and lmreread must be run on license server node");
            Add(-120, "Cannot lmdown the server when licenses are borrowed");
            Add(-121, "FLOAT_OK license must have exactly one dongle hostid");
            Add(-122, "Unable to delete local borrow info");
            Add(-123, "Support for returning a borrowed license early is not enabled");
            Add(-124, "Error returning borrowed license on server");
            Add(-125, "Error when trying to just checkout a PACKAGE(BUNDLE)");
            Add(-126, "Composite Hostid not initialized");
            Add(-127, "An item needed for Composite Hostid missing or invalid");
            Add(-128, "Error, borrowed license doesn't match any known server license.");
            // -129 to -134 keep an "@ref FLEX_ERROR" suffix inside the text itself, so anything
            // returning these strings returns the suffix too.
            Add(-129, "A null pointer was detected. @ref FLEX_ERROR");
            Add(-130, "A bad handle was used. @ref FLEX_ERROR");
            Add(-131, "An emptstring was detected. @ref FLEX_ERROR");
            Add(-132, "Tried to asscess memory that we shouldn't have. @ref FLEX_ERROR");
            Add(-133, "Operation is not supported yet. @ref FLEX_ERROR");
            Add(-134, "The job handle was NULL. @ref FLEX_ERROR");
            Add(-135, "Error enabling event log");
            Add(-136, "Event logging is disabled");
            Add(-137, "Error writing to event log");
            Add(-138, "Internal error. An invalid array index was used.");
            Add(-139, "a timeout has occured");
            Add(-140, "A bad command was found in a message");
            Add(-141, "Error writing to socket.  Peer has closed socket");
            Add(-142, "Attempting to generate version specific license tied to a single hostid, which is composite.");
            Add(-143, "Version specific signatures are not supported for uncounted licenses.");
            Add(-144, "License template contains redundant signature specifiers.");
            // -145 to -154 differ only in the signature kind they name, one code per kind.
            Add(-145, "Bad V71_LK signature.");
            Add(-146, "Bad V71_SIGN signature");
            Add(-147, "Bad V80_LK signature");
            Add(-148, "Bad V80_SIGN signature");
            Add(-149, "Bad V81_LK signature");
            Add(-150, "Bad V81_SIGN signature");
            Add(-151, "Bad V81_SIGN2 signature");
            Add(-152, "Bad V84_LK signature");
            Add(-153, "Bad V84_SIGN signature");
            Add(-154, "Bad V84_SIGN2 signature");
            // -155 to -172 cover license keys, trusted storage records, fulfillment and activation
            // requests.
            Add(-155, "License key required but missing from the license certificate.");
            Add(-156, "Bad AUTH={} signature");
            Add(-157, "TS record invalid");
            Add(-158, "Cannot open TS");
            Add(-159, "Invalid Fulfillment record");
            // -160 and -161 share identical text, as do -164 and -165 and -171 and -172, so the
            // message alone cannot tell these codes apart and only the key distinguishes them.
            Add(-160, "Invalid activation request received");
            Add(-161, "Invalid activation request received");
            Add(-162, "Invalid activation response received");
            Add(-163, "Can't return the fulfillment");
            Add(-164, "Return would exceed max count(s)");
            Add(-165, "Return would exceed max count(s)");
            Add(-166, "Specified operation is not allowed");
            Add(-167, "User/host on EXCLUDE list for entitlement");
            Add(-168, "User/host not in INCLUDE list for entitlement");
            Add(-169, "Activation error");
            Add(-170, "Invalid date format in trusted storage");
            Add(-171, "Encryption failed");
            Add(-172, "Encryption failed");
            Add(-173, "Bad filter context");
            Add(-174, "SUPERSEDE and SUPERSEDE_SIGN can't be used at the same time");
            Add(-175, "Invalid SUPERSEDE_SIGN syntax");
            Add(-176, "SUPERSEDE_SIGN does not contain any license signature");
            Add(-177, "ONE_TS_OK is not supported in this Windows Platform.");
            Add(-178, "Failed to create or reopen the mutex. Terminal Server Remote Client checkout not allowed.");
            Add(-179, "Only One Terminal Server Remote Client checkout is allowed for this feature.");
            // -180 to -182 embed their own number in the text, like -79 to -81.
            Add(-180, "Internal Error - 180. Please report to Flexera Software LLC.");
            Add(-181, "Internal Error - 181. Please report to Flexera Software LLC.");
            Add(-182, "Internal Error - 182. Please report to Flexera Software LLC.");
            Add(-183, "More than one ethernet hostid not supported in composite hostid definition.");
            // -184 to -194 cover license path length, time zone rules, physical versus virtual
            // machine rules and options-file limits.
            Add(-184, "The number of characters in the license file paths exceeds the permissible limit.");
            Add(-185, "Invalid TZ keyword syntax.");
            Add(-186, "Invalid time zone override specification in the client.");
            Add(-187, "The time zone information could not be obtained.");
            Add(-188, "License client time zone not authorized for license rights.");
            Add(-189, "Invalid VM_PLATFORMS syntax");
            Add(-190, "Feature can be check-out from Physical machine only");
            Add(-191, "Feature can be check-out from Virtual machine only");
            Add(-192, "VM platform not authorized by license");
            Add(-193, "FNP vendor keys do not support Virtualization feature");
            Add(-194, "Checkout request denied as it exceeds the MAX limit specified in the options file.");
            // -195 to -208 cover the binding agent, server queries, activation borrow reclaim and
            // trusted storage on the server; -208 is the lowest key, so any code below it is
            // absent.
            Add(-195, "Binding agent API - Internal error");
            Add(-196, "Binding agent communication error");
            Add(-197, "Invalid Binding agent version");
            Add(-198, "Unsupported hostid provided in feature line.");
            Add(-199, "Failed to load ServerQuery request.");
            Add(-200, "Failed to generate ServerQuery response.");
            Add(-201, "Invalid IPaddress used while overriding.");
            Add(-202, "Returning borrowed feature failed as same feature borrowed from different Vendor daemons.");
            Add(-203, "Failed to get the total feature count.");
            Add(-204, "Activation borrow reclaim operation is not allowed.");
            Add(-205, "Failed to perform activation borrow reclaim operation.");
            Add(-206, "No deduction record found for the requested client host.");
            Add(-207, "The license server does not support trusted storage.");
            Add(-208, "Trusted storage could not be saved.");
        }
    }
}
