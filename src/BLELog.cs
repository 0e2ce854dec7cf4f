using System;
using System.Collections.Generic;

namespace GATTTerm
{
    /// <summary>
    /// [20200922] 로그 관리 클래스
    /// </summary>
    public class BLELog
    {
        /// <summary>
        /// MaxLog : 로그 data 갯수 초과시 처음 data부터 삭제
        /// </summary>
        public int MaxLog { get; set; }

        /// <summary>
        /// Log data 배열
        /// </summary>
        public List<BLELogField> LogList = new List<BLELogField>();

        public BLELog()
        {
            // Default cap of 1000 entries before the oldest entry is dropped.
            MaxLog = 1000 ;
        }

        /// <summary>
        /// 로그 data 갯수 초기화
        /// </summary>
        /// <param name="size"></param>
        public void Create(int size)
        {
            // Same size keeps the existing entries; any other size discards them all.
            if (MaxLog == size)
            {
                return;
            }
            MaxLog = size;
            LogList.Clear();
        }

        /// <summary>
        /// Log data 저장
        /// </summary>
        /// <param name="time"></param>
        /// <param name="data"></param>
        public void PutLog(DateTime time, byte[] data)
        {
            // The caller's buffer is copied so later changes to it do not alter stored entries.
            BLELogField log = new BLELogField();
            log.LogTime = time;
            log.LogData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                log.LogData[i] = data[i];
            }
            // Only one entry is removed per call, so if MaxLog is lowered without Create, the list
            // shrinks by at most one per put.
            if (LogList.Count >= MaxLog)
            {
                LogList.RemoveAt(0);
            }
            LogList.Add(log);
        }

        /// <summary>
        /// Log data 읽기
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public BLELogField GetLog(int idx)
        {
            // Only the upper bound is checked; a negative idx reaches the list indexer.
            if (idx >= LogList.Count ){
                return null;
            }
            return LogList[idx];
        }

        /// <summary>
        /// Log data String값으로 반환
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public string GetLogString(int idx,int mode)
        {
            if (idx >= LogList.Count)
            {
                return null;
            }
            BLELogField log = LogList[idx];
            
            // Only minutes, seconds and milliseconds are shown, e.g. "[05:07.042]: ", so entries
            // an hour apart print alike.
            string Value = "[" + log.LogTime.Minute.ToString("00") + ":" + log.LogTime.Second.ToString("00") + "." + log.LogTime.Millisecond.ToString("000") + "]: ";
            // Mode 1 renders text; every other value falls back to hex.
            if (mode == 1)
            {
                Value += GATTTerm.ByteToText(log.LogData);
            }
            else
            {
                Value += GATTTerm.ByteToHex(log.LogData);
            }
            Value += "\r\n";
            return Value ; 
        }
    }
}
