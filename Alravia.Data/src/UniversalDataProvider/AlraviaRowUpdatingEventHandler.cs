/*
 * Signature for handlers that receive a sender and AlraviaRowUpdatingEventArgs.
 */
using System;

namespace Alravia.Data.UniversalDataProvider
{
    public delegate void AlraviaRowUpdatingEventHandler(Object sender, AlraviaRowUpdatingEventArgs e);
}
