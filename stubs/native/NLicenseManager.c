/*
 * Stand-in for the vendor SDK's native license manager (NLicenseManager), built with gcc.
 * It exports the entry points that Neurotec.LicenseManager.dll imports and holds a small
 * product table. No dongle is attached here, so no dongle is ever found and licence counts
 * are 0; serial and licence generation and licence data are refused, so no key is ever made.
 * The build also places it as NCore.dll (it exports NObjectFree and NCoreModuleOf for the
 * Neurotec.dll stand-in) and as NLicensing.dll (NLicensingModuleOf, for Neurotec.Licensing.dll).
 */
#include <stdint.h>
#include <stdlib.h>

typedef uint16_t NChar; /* UTF-16, as the managed side marshals CharSet.Unicode */

#define N_OK 0
#define N_E_FAILED (-1)
#define N_E_ARGUMENT (-2)
#define N_E_NOT_ACTIVATED (-3)

enum { SingleComputer = 0, Concurrent = 1, Signed = 2 };

typedef struct
{
	uint32_t id;
	const char *shortName;
	const char *longName;
} Product;

/* Every product supports SingleComputer under its long name and Concurrent under the long
 * name followed by " Concurrent"; none supports Signed. */
static const Product Products[] =
{
	{ 1, "FingerprintExtractor", "Fingerprint Extractor" },
	{ 2, "FingerprintClient", "Fingerprint Client" },
	{ 3, "FingerprintMatcher", "Fingerprint Matcher" },
	{ 4, "FingerprintFastMatcher", "Fingerprint Fast Matcher" },
	{ 5, "FingerprintCardExtractor", "Fingerprint Card Extractor" },
	{ 6, "FaceExtractor", "Face Extractor" },
	{ 7, "FaceClient", "Face Client" },
	{ 8, "FaceMatcher", "Face Matcher" },
	{ 9, "FaceFastMatcher", "Face Fast Matcher" },
	{ 10, "FaceCardExtractor", "Face Card Extractor" },
	{ 11, "IrisExtractor", "Iris Extractor" },
	{ 12, "IrisClient", "Iris Client" },
	{ 13, "IrisMatcher", "Iris Matcher" },
	{ 14, "IrisFastMatcher", "Iris Fast Matcher" },
	{ 15, "PalmprintClient", "Palmprint Client" },
	{ 16, "PalmprintMatcher", "Palmprint Matcher" },
	{ 17, "VoiceExtractor", "Voice Extractor" },
	{ 18, "VoiceClient", "Voice Client" },
	{ 19, "VoiceMatcher", "Voice Matcher" },
	{ 20, "Server", "Server" },
	{ 21, "SentiSight", "SentiSight" },
	{ 22, "VeriFinger", "VeriFinger" },
	{ 23, "VeriLookSurveillance", "VeriLook Surveillance" },
	{ 24, "Cluster", "Cluster" },
};

#define PRODUCT_COUNT ((int)(sizeof(Products) / sizeof(Products[0])))
#define INFO_STRING_LENGTH 64

/* Layout read by NLibraryInfo and NModule in the Neurotec.dll stand-in. */
typedef struct
{
	int32_t versionMajor, versionMinor, versionBuild, versionRevision;
	NChar title[INFO_STRING_LENGTH];
	NChar product[INFO_STRING_LENGTH];
	NChar company[INFO_STRING_LENGTH];
	NChar copyright[INFO_STRING_LENGTH];
	int32_t options;
	NChar activated[INFO_STRING_LENGTH];
} LibraryInfo;

/* Only its address is used, as the dongle type's handle. */
static const int DongleType = 0;

static const Product *FindProduct(uint32_t productId)
{
	int i;
	for (i = 0; i < PRODUCT_COUNT; i++)
		if (Products[i].id == productId)
			return &Products[i];
	return NULL;
}

static int IsSupported(int licenseType)
{
	return licenseType == SingleComputer || licenseType == Concurrent;
}

/* Copies text (and an optional suffix) into value, which holds valueSize characters, and
 * returns the full length; a null value only asks for the length. */
static int PutString(const char *text, const char *suffix, NChar *value, int valueSize)
{
	int length = 0, i;
	const char *parts[2] = { text, suffix };
	int p;
	for (p = 0; p < 2; p++)
		for (i = 0; parts[p] && parts[p][i]; i++, length++)
			if (value && length < valueSize - 1)
				value[length] = (NChar)(unsigned char)parts[p][i];
	if (value)
	{
		if (valueSize <= length)
			return N_E_ARGUMENT;
		value[length] = 0;
	}
	return length;
}

static int GetProductName(uint32_t productId, int licenseType, NChar *value, int valueSize, int isLong)
{
	const Product *product = FindProduct(productId);
	if (!product || !IsSupported(licenseType))
		return N_E_ARGUMENT;
	if (!isLong)
		return PutString(product->shortName, NULL, value, valueSize);
	return PutString(product->longName, licenseType == Concurrent ? " Concurrent" : NULL, value, valueSize);
}

static void FillInfo(LibraryInfo *info, const char *title, const char *activated)
{
	info->versionMajor = 4;
	info->versionMinor = 1;
	info->versionBuild = 0;
	info->versionRevision = 0;
	PutString(title, NULL, info->title, INFO_STRING_LENGTH);
	PutString("Licensing Tools stand-in", NULL, info->product, INFO_STRING_LENGTH);
	PutString("Briradex", NULL, info->company, INFO_STRING_LENGTH);
	PutString("Copyright (C) Briradex", NULL, info->copyright, INFO_STRING_LENGTH);
	info->options = 0;
	PutString(activated, NULL, info->activated, INFO_STRING_LENGTH);
}

int NLicManGetInfo(LibraryInfo *info)
{
	if (!info)
		return N_E_ARGUMENT;
	FillInfo(info, "License Manager stand-in", "");
	return N_OK;
}

/* The modules that the NativeModule fields of the Neurotec.dll and Neurotec.Licensing.dll
 * stand-ins describe. No licence is ever obtained here, so neither is activated. */
static LibraryInfo CoreModule, LicensingModule;

const LibraryInfo *NCoreModuleOf(void)
{
	FillInfo(&CoreModule, "Core stand-in", "No");
	return &CoreModule;
}

const LibraryInfo *NLicensingModuleOf(void)
{
	FillInfo(&LicensingModule, "Licensing stand-in", "No");
	return &LicensingModule;
}

int NLicManGenerateSerial(uint32_t productId, int32_t serialNumber, int32_t *distributorId, NChar *value, int snBufLength)
{
	(void)productId; (void)serialNumber; (void)value; (void)snBufLength;
	if (distributorId)
		*distributorId = 0;
	return N_E_NOT_ACTIVATED;
}

int NLicManGenerateLicense(const NChar *id, int32_t *serialNumber, uint32_t *productId, NChar *value, int licBufLength)
{
	(void)id; (void)value; (void)licBufLength;
	*serialNumber = 0;
	*productId = 0;
	return N_E_NOT_ACTIVATED;
}

int NLicManGetLicenseData(const NChar *id, int32_t *serialNumber, uint32_t *productId, int32_t *distributorId)
{
	(void)id;
	*serialNumber = 0;
	*productId = 0;
	*distributorId = 0;
	return N_E_NOT_ACTIVATED;
}

int NLicManGetLicenseCountEx(uint32_t productId, int licenseType, int32_t *count)
{
	*count = 0;
	if (!FindProduct(productId) || !IsSupported(licenseType))
		return N_E_ARGUMENT;
	return N_OK;
}

int NLicManFindFirstDongle(void **hDongle)
{
	*hDongle = NULL;
	return N_OK;
}

int NLicManFindNextDongle(void **hDongle)
{
	*hDongle = NULL;
	return N_OK;
}

int NLicManGetProductIds(uint32_t *productIds)
{
	int i;
	if (productIds)
		for (i = 0; i < PRODUCT_COUNT; i++)
			productIds[i] = Products[i].id;
	return PRODUCT_COUNT;
}

int NLicManIsLicenseTypeSupported(uint32_t productId, int licenseType, int32_t *isSupported)
{
	*isSupported = 0;
	if (!FindProduct(productId))
		return N_E_ARGUMENT;
	*isSupported = IsSupported(licenseType);
	return N_OK;
}

int NLicManGetShortProductNameEx(uint32_t productId, int licenseType, NChar *value, int valueSize)
{
	return GetProductName(productId, licenseType, value, valueSize, 0);
}

int NLicManGetLongProductNameEx(uint32_t productId, int licenseType, NChar *value, int valueSize)
{
	return GetProductName(productId, licenseType, value, valueSize, 1);
}

const void *NLicManDongleTypeOf(void)
{
	return &DongleType;
}

/* No dongle is attached, so no handle is valid. */
int NLicManDongleGetDistributorId(void *hDongle, int32_t *distributorId)
{
	(void)hDongle;
	*distributorId = 0;
	return N_E_ARGUMENT;
}

int NLicManDongleGetHardwareId(void *hDongle, uint32_t *hardwareId)
{
	(void)hDongle;
	*hardwareId = 0;
	return N_E_ARGUMENT;
}

int NLicManDongleGetLicenseCountEx(void *hDongle, uint32_t productId, int licenseType, int32_t *count)
{
	(void)hDongle; (void)productId; (void)licenseType;
	*count = 0;
	return N_E_ARGUMENT;
}

void NObjectFree(void *handle)
{
	free(handle);
}
