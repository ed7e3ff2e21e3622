/*
 * Stand-in for the IOKit and CoreFoundation calls that ScannerDetectorMac makes through DllImport
 * to find the scanner on USB. Mono's dllmap in FastFotoMac.exe.config points both frameworks here.
 * The simulated scanner is connected while FASTFOTO_FEEDER is set, whatever ids are asked for.
 */
#include <stdint.h>
#include <stdlib.h>

static int matching;
static int number;

void *IOServiceMatching(const char *name) { return &matching; }

void CFDictionaryAddValue(void *dictionary, void *key, void *value) { }

void *CFNumberCreate(void *allocator, int type, int *value) { return &number; }

int IOServiceGetMatchingServices(int masterPort, void *matchingDictionary, intptr_t *iterator)
{
	*iterator = getenv("FASTFOTO_FEEDER") != NULL ? 1 : 0;
	return 0;
}

intptr_t IOIteratorNext(intptr_t iterator) { return iterator; }

int IOObjectRelease(intptr_t object) { return 0; }

void CFRelease(void *cf) { }
