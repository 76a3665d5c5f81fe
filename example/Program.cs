/*
 * Writes a guest card for the room named on the command line, valid from now until the same minute
 * tomorrow, then reads it back and prints the card number, room and validity. Write and read use
 * the same port, reader type, sector and hotel password, because a read with another password is
 * refused. Any library error code is printed and returned as the exit code.
 */
using System;
using System.Text;

//发客卡：为参数给出的房间写一张一天有效的客卡，再读回
namespace Demo
{
    class Program
    {
        const int Port = 1;
        const int ReaderType = 2;       //USB 读卡器
        const int SectorNo = 1;
        const string HotelPwd = "123456";

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- ROOM");
                return 1;
            }
            string room = args[0];
            // SerialNo_FromNow gives a positive number that does not go back between calls, so
            // each run uses a fresh card number.
            int cardNo = FLockUtil.SerialNo_FromNow();
            DateTime now = DateTime.Now;
            // Both times are minute-precision yyyyMMddHHmm strings, and end is exactly 24 hours
            // after begin.
            string begin = now.ToString("yyyyMMddHHmm");
            string end = now.AddDays(1).ToString("yyyyMMddHHmm");

            // The room is passed both as the door and as the suite list, and the end time also
            // fills the first date field. The three zeros come back from Read_Card as guestIdx,
            // isMoreLock and canOpenDoubleLock.
            int rc = FLockUtil.Write_Card(Port, ReaderType, SectorNo, HotelPwd, cardNo, 0, 0, 0, end, room, "", "", room, begin, end);
            if (rc != FLockUtil.NO_ERROR)
            {
                Console.WriteLine("Write_Card: " + rc);
                return rc;
            }

            int readNo = 0, guestIdx = 0, isMoreLock = 0, canOpenDoubleLock = 0;
            StringBuilder dt = new StringBuilder(64), doorID = new StringBuilder(64), doorID1 = new StringBuilder(64),
                doorID2 = new StringBuilder(64), suitDoor = new StringBuilder(64), beginTime = new StringBuilder(64), endTime = new StringBuilder(64);
            rc = FLockUtil.Read_Card(Port, ReaderType, SectorNo, HotelPwd, ref readNo, ref guestIdx, ref isMoreLock, ref canOpenDoubleLock,
                                     dt, doorID, doorID1, doorID2, suitDoor, beginTime, endTime);
            if (rc != FLockUtil.NO_ERROR)
            {
                Console.WriteLine("Read_Card: " + rc);
                return rc;
            }
            Console.WriteLine("card " + readNo + ", room " + doorID + ", from " + beginTime + " to " + endTime);
            return 0;
        }
    }
}
