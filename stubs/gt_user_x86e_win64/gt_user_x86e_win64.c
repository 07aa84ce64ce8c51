/* Stand-in for gt_user_x86e_win64.dll, the FlexLM client wrapper through which GARDENOR asks its own
   licence server (GTLicenseManager) for gardenor_creo and gardenor_adv_ext. Neither the wrapper nor
   the server can be had here, and the licence check stays in force: this library answers every call
   with the same FlexLM refusal, -4 "Maximum number of users reached". That code is not one of the
   "server unreachable" codes (-15, -96, -139), so the program neither gets a licence nor falls back
   to a fail-safe token. Built by gt_user_x86e_win64.csproj as libgt_user_x86e_win64.so, the name
   under which Mono resolves DllImport("gt_user_x86e_win64.dll"). */

#define GT_FLEX_MAXUSERS (-4)

int Greetings(const char *server)
{
    (void)server;
    return GT_FLEX_MAXUSERS;
}

int TestLicense(const char *feature, const char *version, const char *server)
{
    (void)feature; (void)version; (void)server;
    return GT_FLEX_MAXUSERS;
}

int TestLicense_silence(const char *feature, const char *version, const char *server)
{
    return TestLicense(feature, version, server);
}

int CheckoutLicense(const char *feature, const char *version, const char *server)
{
    (void)feature; (void)version; (void)server;
    return GT_FLEX_MAXUSERS;
}

int CheckoutLicense_silence(const char *feature, const char *version, const char *server)
{
    return CheckoutLicense(feature, version, server);
}

int CheckinLicense(const char *feature, const char *version, const char *server)
{
    (void)feature; (void)version; (void)server;
    return GT_FLEX_MAXUSERS;
}

int BorrowLicense(const char *dateString, const char *feature, const char *version, const char *server)
{
    (void)dateString; (void)feature; (void)version; (void)server;
    return GT_FLEX_MAXUSERS;
}

int ReturnBorrowedLicense(const char *feature, const char *display, const char *server)
{
    (void)feature; (void)display; (void)server;
    return GT_FLEX_MAXUSERS;
}

int Goodbye(int returnAllFeatures)
{
    (void)returnAllFeatures;
    return GT_FLEX_MAXUSERS;
}
