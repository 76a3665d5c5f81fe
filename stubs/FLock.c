/* Stand-in for the lock maker's FLock.dll, the card encoder it drives and its electronic-key server,
   none of which can be had here. It exports the calls that Demo.FLockUtil declares, with their return codes.
   The card lying on the encoder is the file FLock.card in the current directory: no file is no card,
   an empty file is a blank card. Electronic keys are kept in memory only. */
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

#define FIELD 64
#define SECTORS 16
#define BLOCKS 4
#define MAX_KEYS 64
#define CARD_FILE "FLock.card"

enum { NO_ERROR, PORT_ERROR, NO_CARD_ERROR, CARD_MODEL_ERROR, READ_CARD_ERROR, HOTEL_PWD_ERROR,
       WRITE_CARD_ERROR, NOT_GUEST_CARD, SECTOR_ERROR = 7, BLOCK_ERROR, INVALID_COMMAND };

typedef struct {
    int written, cardNo, guestIdx, isMoreLock, canOpenDoubleLock;
    char hotelPwd[FIELD], dt[FIELD], doorId[FIELD], doorId1[FIELD], doorId2[FIELD], suitDoor[FIELD],
         beginTime[FIELD], endTime[FIELD];
} Guest;

typedef struct {
    Guest guest;
    int powerWritten;
    char powerPwd[FIELD], powerDoorId[FIELD], powerEndTime[FIELD];
    int sectorWritten[SECTORS];
    char sectorPwd[SECTORS][FIELD], block[SECTORS][BLOCKS][FIELD];
} Card;

static struct { int live; char user[FIELD], name[FIELD]; } keys[MAX_KEYS];
static int keyCount;

static void copy(char *to, const char *from) { snprintf(to, FIELD, "%s", from); }

static int bad_reader(int readerType) { return readerType != 1 && readerType != 2; }    /* 1 serial, 2 USB */

static int load(int readerType, Card *card)
{
    if (bad_reader(readerType)) return PORT_ERROR;
    FILE *f = fopen(CARD_FILE, "rb");
    if (!f) return NO_CARD_ERROR;
    memset(card, 0, sizeof *card);
    fread(card, 1, sizeof *card, f);
    fclose(f);
    return NO_ERROR;
}

static int save(const Card *card)
{
    FILE *f = fopen(CARD_FILE, "wb");
    if (!f) return WRITE_CARD_ERROR;
    size_t n = fwrite(card, 1, sizeof *card, f);
    return fclose(f) == 0 && n == sizeof *card ? NO_ERROR : WRITE_CARD_ERROR;
}

/* Loads the card and checks that guest data already on it was written with this hotel password. */
static int load_guest(int readerType, const char *hotelPwd, Card *card)
{
    int rc = load(readerType, card);
    if (rc == NO_ERROR && card->guest.written && strcmp(card->guest.hotelPwd, hotelPwd) != 0) return HOTEL_PWD_ERROR;
    return rc;
}

int Read_Card(int Port, int ReaderType, int SectorNo, const char *HotelPwd, int *CardNo, int *GuestIdx, int *IsMoreLock,
              int *CanOpenDoubleLock, char *Dt, char *DoorID, char *DoorID1, char *DoorID2, char *SuitDoor,
              char *BeginTime, char *EndTime)
{
    Card card;
    int rc = load_guest(ReaderType, HotelPwd, &card);
    if (rc != NO_ERROR) return rc;
    Guest *g = &card.guest;
    if (!g->written) return NOT_GUEST_CARD;
    *CardNo = g->cardNo; *GuestIdx = g->guestIdx; *IsMoreLock = g->isMoreLock; *CanOpenDoubleLock = g->canOpenDoubleLock;
    copy(Dt, g->dt); copy(DoorID, g->doorId); copy(DoorID1, g->doorId1); copy(DoorID2, g->doorId2);
    copy(SuitDoor, g->suitDoor); copy(BeginTime, g->beginTime); copy(EndTime, g->endTime);
    return NO_ERROR;
}

int Write_Card(int Port, int ReaderType, int SectorNo, const char *HotelPwd, int CardNo, int GuestIdx, int IsMoreLock,
               int CanOpenDoubleLock, const char *Dt, const char *DoorID, const char *DoorID1, const char *DoorID2,
               const char *SuitDoor, const char *BeginTime, const char *EndTime)
{
    Card card;
    int rc = load_guest(ReaderType, HotelPwd, &card);
    if (rc != NO_ERROR) return rc;
    Guest *g = &card.guest;
    g->written = 1; g->cardNo = CardNo; g->guestIdx = GuestIdx; g->isMoreLock = IsMoreLock; g->canOpenDoubleLock = CanOpenDoubleLock;
    copy(g->hotelPwd, HotelPwd); copy(g->dt, Dt); copy(g->doorId, DoorID); copy(g->doorId1, DoorID1); copy(g->doorId2, DoorID2);
    copy(g->suitDoor, SuitDoor); copy(g->beginTime, BeginTime); copy(g->endTime, EndTime);
    return save(&card);
}

int Disabled_Card(int Port, int ReaderType, int SectorNo, const char *HotelPwd)
{
    Card card;
    int rc = load_guest(ReaderType, HotelPwd, &card);
    if (rc != NO_ERROR) return rc;
    memset(&card.guest, 0, sizeof card.guest);
    return save(&card);
}

int Reader_Alarm(int Port, int ReaderType, int AlarmCount)
{
    if (bad_reader(ReaderType)) return PORT_ERROR;
    if (AlarmCount < 1) return INVALID_COMMAND;
    for (int i = 0; i < AlarmCount; i++) fputs("beep\n", stderr);
    return NO_ERROR;
}

int Write_PowerSwitch(int Port, int ReaderType, int SectorNo, const char *PowerSwitchPwd, const char *DoorID, const char *EndTime)
{
    Card card;
    int rc = load(ReaderType, &card);
    if (rc != NO_ERROR) return rc;
    card.powerWritten = 1;
    copy(card.powerPwd, PowerSwitchPwd); copy(card.powerDoorId, DoorID); copy(card.powerEndTime, EndTime);
    return save(&card);
}

int Read_PowerSwitch(int Port, int ReaderType, int SectorNo, const char *PowerSwitchPwd, char *DoorID, char *EndTime)
{
    Card card;
    int rc = load(ReaderType, &card);
    if (rc != NO_ERROR) return rc;
    if (!card.powerWritten) return CARD_MODEL_ERROR;
    if (strcmp(card.powerPwd, PowerSwitchPwd) != 0) return READ_CARD_ERROR;
    copy(DoorID, card.powerDoorId); copy(EndTime, card.powerEndTime);
    return NO_ERROR;
}

/* Loads the card and checks the sector, the block and that a written sector was written with this password. */
static int load_block(int readerType, int sectorNo, int blockNo, const char *pwd, Card *card)
{
    int rc = load(readerType, card);
    if (rc != NO_ERROR) return rc;
    if (sectorNo < 0 || sectorNo >= SECTORS) return SECTOR_ERROR;
    if (blockNo < 0 || blockNo >= BLOCKS) return BLOCK_ERROR;
    if (card->sectorWritten[sectorNo] && strcmp(card->sectorPwd[sectorNo], pwd) != 0) return HOTEL_PWD_ERROR;
    return NO_ERROR;
}

int Read_Block(int Port, int ReaderType, int SectorNo, int BlockNo, const char *PowerSwitchPwd, char *Data)
{
    Card card;
    int rc = load_block(ReaderType, SectorNo, BlockNo, PowerSwitchPwd, &card);
    if (rc != NO_ERROR) return rc;
    copy(Data, card.block[SectorNo][BlockNo]);
    return NO_ERROR;
}

int Write_Block(int Port, int ReaderType, int SectorNo, int BlockNo, const char *PowerSwitchPwd, const char *Data)
{
    Card card;
    int rc = load_block(ReaderType, SectorNo, BlockNo, PowerSwitchPwd, &card);
    if (rc != NO_ERROR) return rc;
    card.sectorWritten[SectorNo] = 1;
    copy(card.sectorPwd[SectorNo], PowerSwitchPwd); copy(card.block[SectorNo][BlockNo], Data);
    return save(&card);
}

int Read_Snr(int Port, int ReaderType, char *Snr)
{
    struct stat st;
    if (bad_reader(ReaderType)) return PORT_ERROR;
    if (stat(CARD_FILE, &st) != 0) return NO_CARD_ERROR;
    sprintf(Snr, "%08X", (unsigned)st.st_ino);
    return NO_ERROR;
}

/* Seconds since 2020-01-01 00:00 UTC: a later call never gives less. */
int SerialNo_FromNow(void)
{
    return (int)(time(NULL) - 1577836800);
}

int Send_Key(const char *AUserName, const char *APassword, const char *ABleId, const char *ARecUserName,
             const char *AKeyName, const char *AStartDate, const char *AEndDate, int *AKeyId)
{
    *AKeyId = 0;
    if (!*AUserName || !*APassword) return -1;
    if (strcmp(AEndDate, AStartDate) <= 0) return 4;
    for (int i = 0; i < keyCount; i++)
        if (keys[i].live && strcmp(keys[i].user, AUserName) == 0 && strcmp(keys[i].name, AKeyName) == 0) return 1;
    if (keyCount == MAX_KEYS) return 3;
    keys[keyCount].live = 1;
    copy(keys[keyCount].user, AUserName); copy(keys[keyCount].name, AKeyName);
    *AKeyId = ++keyCount;
    return 0;
}

int Delete_Key(const char *AUserName, const char *APassword, int AKeyId)
{
    if (!*AUserName || !*APassword) return -1;
    if (AKeyId < 1 || AKeyId > keyCount || !keys[AKeyId - 1].live) return -44;
    keys[AKeyId - 1].live = 0;
    return 0;
}
