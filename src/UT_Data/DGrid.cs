/*
 * Holds the walkability grid of one named map. Load reads a bit-packed file into blocks, one byte
 * per cell in row-major order with 1 for blocked. It then labels open cells in islets so that
 * every cell of one area joined by 8-neighbour steps gets the same label. width, height and name
 * must be set before Load, and Unload drops both arrays.
 */
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Utility;
using VelleNo;
using UT_Config;
using FieldAttribute = UT_Config.FieldAttribute;

namespace UT_Data
{
    /// <summary>
    /// 寻路网格.
    /// </summary>
    [DataAttribute("grid"), ToTable(typeof(UT_Table.TGrid))]
    public class DGrid : Data
    {
        /// <summary>
        /// 宽.
        /// </summary>
        [Field]
        public int width;

        /// <summary>
        /// 高.
        /// </summary>
        [Field]
        public int height;

        /// <summary>
        /// 地图名.
        /// </summary>
        [Field]
        public string name;

        /// <summary>
        /// 障碍数据.
        /// </summary>
        public byte[] blocks = null;

        /// <summary>
        /// 岛屿数据.
        /// </summary>
        public byte[] islets = null;

        /// <summary>
        /// 加载.
        /// </summary>
        public void Load()
        {
            string path = string.Format("{0}Map/{1}.dat", Resource.configFolder, name);
            byte[] bytes = null;

            // On Android the file is fetched with WWW and the loop spins until it is done,
            // blocking the caller; elsewhere it is read from disk. A missing or empty file returns
            // early and leaves blocks and islets unchanged.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(path);
                while (!www.isDone);
                bytes = www.bytes;
                if (bytes == null || bytes.Length == 0)
                {
                    return;
                }
            }
            else if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                return;
            }

            ByteStream network = new ByteStream();
            network.Create(bytes, null);

            // Cell (x, y) lives at index y * width + x in both arrays.
            islets = new byte[width * height];
            blocks = new byte[width * height];

            for (int y = 0; y < height; ++y)
            {
                // Eight cells are unpacked per byte, most significant bit first; each row takes
                // whole bytes and the padding bits past width are skipped.
                for (int x = 0; x < width; )
                {
                    // With width 10 each row takes two bytes. A byte of 160 (binary 10100000)
                    // marks the first and third cells of its group of eight as blocked.
                    int value = Convert.ToInt32(network.ReadByte());
                    for (int i = 0; i < 8; ++i)
                    {
                        int flag = value & (1 << (8 - 1 - i));
                        if (x < width) blocks[y * width + x] = (byte)(flag > 0 ? 1 : 0);
                        ++x;
                    }
                }
            }

            network.Close();

            // 执行连通性检查
            BuildIslets();
        }

        /// <summary>
        /// 卸载.
        /// </summary>
        public void Unload()
        {
            islets = null;
            blocks = null;
        }

        /// <summary>
        /// 划分所有连通域.
        /// </summary>
        void BuildIslets()
        {
            // Region labels start at 1 and 0 means blocked or unassigned; the label is a byte, so
            // after 255 regions the labels start again at 1.
            byte flag = 1;

            // 传播方向
            int[] dirs = new int[] {
				width,		            // 下
                -width,		            // 上
				1,			            // 右
				-1,			            // 左
				width - 1,	            // 左下
				width + 1,	            // 右下
				-width - 1,	            // 左上
				-width + 1,	            // 右上
			};
            // Breadth-first flood fill: each unlabelled open cell seeds a new region that spreads
            // through the eight directions.
            int value;
            int index;
            int length = islets.Length;
            int cnt = dirs.Length;

            // Zero means unvisited, so labels from an earlier run must be wiped before flooding.
            Array.Clear(islets, 0, length);
            Queue<int> queue = new Queue<int>();

            for (int i = 0; i < length; ++i)
            {
                if (islets[i] == 0  && blocks[i] == 0)
                {
                    queue.Enqueue(i);
                    // Cells are labelled when queued rather than when dequeued, so no cell enters
                    // the queue twice.
                    islets[i] = flag;

                    while (queue.Count > 0)
                    {
                        value = queue.Dequeue();
                        for (int j = 0; j < cnt; ++j)
                        {
                            index = value + dirs[j];

                            // The column test stops sideways and diagonal steps from wrapping into
                            // another row: with width 5, cell 4 plus 1 is cell 5 in column 0, and
                            // |0 - 4| = 4 rejects it. Diagonal steps are taken even when both side
                            // cells are blocked.
                            if (index > 0 && index < length && Math.Abs(index % width - value % width) <= 1 && islets[index] == 0 && blocks[index] == 0)
                            {
                                queue.Enqueue(index);
                                islets[index] = flag;
                            }
                        }
                    }

                    ++flag;
                    if (flag == 0)
                        flag = 1;
                }
            }
        }
    }
}
