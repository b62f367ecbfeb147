/*
 * Signature for handlers that receive a sender and AlraviaRowUpdatedEventArgs.
 */
using System;

namespace Alravia.Data.UniversalDataProvider
{
    public delegate void AlraviaRowUpdatedEventHandler(Object sender, AlraviaRowUpdatedEventArgs e);
}
