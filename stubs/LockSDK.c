/* Stand-in for the encoder vendor's LockSDK.dll and its card encoder, a device this machine lacks.
   The card on the encoder is the file LockSDK.card in the working folder: no file, no card. Its first
   line is the card's serial; the lines after it are room, check-in, check-out and flags of the last
   guest card write. Each call returns 1 when done, -1 with no card on the encoder, -2 for a blank card,
   -3 when LockSDK.ini cannot be written. */
#include <stdio.h>
#include <string.h>

#define CARD "LockSDK.card"

static int ReadLine(FILE *f, char *out)
{
    char line[64];

    if (!fgets(line, sizeof line, f)) return 0;
    line[strcspn(line, "\r\n")] = 0;
    strcpy(out, line);
    return 1;
}

/* Puts the card's serial in card_snr; 0 when no card lies on the encoder. */
static int CardSnr(char *card_snr)
{
    FILE *f = fopen(CARD, "r");
    int ok;

    if (!f) return 0;
    ok = ReadLine(f, card_snr);
    fclose(f);
    return ok;
}

int TP_Configuration(int lock_type)
{
    FILE *f = fopen("LockSDK.ini", "w");

    if (!f) return -3;
    fprintf(f, "lock_type=%d\n", lock_type);
    fclose(f);
    return 1;
}

int TP_MakeGuestCard(char *card_snr, char *room_no, char *checkin_time, char *checkout_time, int iflags)
{
    FILE *f;

    if (!CardSnr(card_snr)) return -1;
    f = fopen(CARD, "w");
    fprintf(f, "%s\n%s\n%s\n%s\n%d\n", card_snr, room_no, checkin_time, checkout_time, iflags);
    fclose(f);
    return 1;
}

int TP_ReadGuestCard(char *card_snr, char *room_no, char *checkin_time, char *checkout_time)
{
    FILE *f = fopen(CARD, "r");
    int ok;

    if (!f) return -1;
    ok = ReadLine(f, card_snr) && ReadLine(f, room_no) && ReadLine(f, checkin_time) && ReadLine(f, checkout_time);
    fclose(f);
    return ok ? 1 : -2;
}

int TP_CancelCard(char *card_snr)
{
    FILE *f;

    if (!CardSnr(card_snr)) return -1;
    f = fopen(CARD, "w");
    fprintf(f, "%s\n", card_snr);
    fclose(f);
    return 1;
}
