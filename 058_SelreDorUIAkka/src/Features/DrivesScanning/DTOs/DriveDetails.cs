/*
 * Record holding a drive's name and its drive type, both as strings.
 */
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.DrivesScanning.DTOs;

public record DriveDetails(String Name, String DriveType);
