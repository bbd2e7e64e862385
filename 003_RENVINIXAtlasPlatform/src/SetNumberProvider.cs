/*
 * Hands out set numbers for composite session containers from the range 0 to 22. Number 0 is never
 * reserved and is always offered. Numbers 1 to 22 count as taken when this provider has reserved
 * them or when the recorders service reports them as assigned containers. Both sources are checked
 * on every query, so a number released here stays unavailable while a recorder holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Platform
{
    internal class SetNumberProvider : ISetNumberProvider, ICompositeSessionContainerNumberProvider
    {
        private readonly IRecordersService recordersService;
        /// <summary>
        /// Index i is true when set number i is reserved here; index 0 stays false because no
        /// method writes it.
        /// </summary>
        private bool[] numbersUsed;
        private readonly int maximumCompositeSessionContainerControllers = 23;
        private readonly object numberSyncLock = new object();

        public SetNumberProvider(IRecordersService recordersService)
        {
            this.recordersService = recordersService;
            Guid = Guid.NewGuid();
            numbersUsed = new bool[maximumCompositeSessionContainerControllers];
        }

        public Guid Guid { private set; get; }

        public string[] GetAllSetNumbers()
        {
            lock (numberSyncLock)
            {
                // Returns every number from "0" through "22", whether it is in use or not.
                var containers = new string[maximumCompositeSessionContainerControllers];

                for (var i = 0; i < maximumCompositeSessionContainerControllers; i++)
                {
                    containers[i] = i.ToString();
                }

                return containers;
            }
        }

        public string[] GetAvailableSetNumbers()
        {
            lock (numberSyncLock) 
            { 
                // "0" is listed first without any check, followed by every free number from 1
                // upward in ascending order.
                var availableNumbers = new List<string> { "0" };

                for (var i = 1; i < maximumCompositeSessionContainerControllers; i++)
                {
                    if (numbersUsed[i] == false && recordersService.GetContainersAssigned().Contains(i) == false)
                    {
                        availableNumbers.Add(i.ToString());
                    }
                }

                return availableNumbers.ToArray();
            }
        }

        public string[] GetAvailableSetNumbers(int setNumberToInclude)
        {
            lock (numberSyncLock)
            {
                var availableNumbers = new List<string>();

                //set 0 is always allowed for recorders migrated from earlier versions
                if(setNumberToInclude != 0)
                {
                    availableNumbers.Add("0");
                }

                for (var i = 1; i < maximumCompositeSessionContainerControllers; i++)
                {
                    // The number passed in is listed even when it is reserved or assigned. For
                    // example, with 5 passed in and in use, the result is "0", the free numbers
                    // below 5, then "5", then the free numbers above it.
                    if ((numbersUsed[i] == false && recordersService.GetContainersAssigned().Contains(i) == false)
                        || setNumberToInclude == i)
                    {
                        availableNumbers.Add(i.ToString());
                    }
                }

                return availableNumbers.ToArray();
            }
        }

        public int[] GetInUsedSetNumbers()
        {
            lock (numberSyncLock)
            {
                var inUseNumbers = new List<int>();

                for (var i = 1; i < maximumCompositeSessionContainerControllers; i++)
                {
                    if (IsSetNumberInUse(i))
                    {
                        inUseNumbers.Add(i);
                    }
                }

                return inUseNumbers.ToArray();
            }
        }

        public bool IsSetNumberInUse(int setNumber)
        {
            // Any number outside 1 to 22, including 0, reports as in use. Inside the range, a
            // number is in use when a recorder has it assigned or this provider has reserved it.
            if (setNumber < 1 || setNumber >= maximumCompositeSessionContainerControllers || setNumber == 0)
            {
                return true;
            }

            if (recordersService.GetContainersAssigned().Contains(setNumber))
            {
                return true;
            }
            
            return numbersUsed[setNumber];
        }

        public bool IsSetNumberLocked(int setNumber)
        {
            // This check looks only at the range and at recorder assignments, not at reservations
            // held here. A number reserved only through TakeSetNumber is therefore in use but not
            // locked.
            if (setNumber < 1 || setNumber > maximumCompositeSessionContainerControllers || setNumber == 0)
            {
                return true;
            }

            if (recordersService.GetContainersAssigned().Contains(setNumber))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Out-of-range numbers are ignored.
        /// </summary>
        public void ReleaseSetNumber(int setNumber)
        {
            if (setNumber < 1 || setNumber >= maximumCompositeSessionContainerControllers || setNumber == 0)
            {
                return;
            }

            lock (numberSyncLock)
            {
                numbersUsed[setNumber] = false;
            }
        }

        public void Reset()
        {
            lock (numberSyncLock)
            {
                // Replacing the array drops every local reservation, but numbers assigned by
                // recorders still read as taken.
                numbersUsed = new bool[maximumCompositeSessionContainerControllers];
            }
        }

        public  int TakeNextSetNumber()
        {
            lock (numberSyncLock)
            {
                // Scans numbers 1 to 22 in order and reserves the first free one. For example,
                // with 1 and 2 reserved and 3 assigned to a recorder, it returns 4. When no number
                // is free it returns -1 and reserves nothing.
                for (var i = 0; i < maximumCompositeSessionContainerControllers - 1; i++)
                {
                    if (numbersUsed[i + 1] == false && recordersService.GetContainersAssigned().Contains(i + 1) == false)
                    {
                        numbersUsed[i + 1] = true;
                        return i + 1;
                    }
                }
                return -1;
            }
        }

        public void TakeSetNumber(int setNumber)
        {
            // Out-of-range numbers are ignored. No recorder check is made, so a number that a
            // recorder has assigned can still be marked as reserved here.
            if (setNumber < 1 || setNumber >= maximumCompositeSessionContainerControllers)
            {
                return;
            }

            lock (numberSyncLock)
            {
                numbersUsed[setNumber] = true;
            }
        }
    }
}
